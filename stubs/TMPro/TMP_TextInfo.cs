// Stand-in for TextMeshPro's TMPro.TMP_TextInfo and TMP_LinkInfo: the links found in a text,
// each with the id given in its <link="id"> tag.
namespace TMPro
{
    public class TMP_TextInfo
    {
        public int linkCount;
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public struct TMP_LinkInfo
    {
        public TMP_Text textComponent;
        private readonly string linkId;

        internal TMP_LinkInfo(TMP_Text textComponent, string linkId)
        {
            this.textComponent = textComponent;
            this.linkId = linkId;
        }

        public string GetLinkID()
        {
            return linkId;
        }
    }
}
