// Stand-in for TextMeshPro's TMPro.TMP_Text: the text of a text component with its font, size,
// colour and margins. Headless, nothing is drawn; the preferred size is measured with a fixed
// metric (each visible character 0.5 x fontSize wide, each line 1.2 x fontSize high, words wrapped
// to the rect's width less the margins), and textInfo lists the <link="id">...</link> tags.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private const float CharacterWidth = 0.5f;
        private const float LineHeight = 1.2f;
        private static readonly Regex LinkTag = new Regex("<link=\"?([^\">]*)\"?>(.*?)</link>", RegexOptions.Singleline);
        private static readonly Regex AnyTag = new Regex("<[^>]*>");

        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Vector4 m_margin;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public float alpha
        {
            get { return color.a; }
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        public TMP_FontAsset font
        {
            get { return m_fontAsset; }
            set { m_fontAsset = value; }
        }

        // x = left, y = top, z = right, w = bottom.
        public virtual Vector4 margin
        {
            get { return m_margin; }
            set { m_margin = value; }
        }

        public float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (string line in VisibleText().Split('\n'))
                {
                    widest = Mathf.Max(widest, line.Length * CharacterWidth * m_fontSize);
                }
                return widest + m_margin.x + m_margin.z;
            }
        }

        public float preferredHeight
        {
            get { return LineCount() * LineHeight * m_fontSize + m_margin.y + m_margin.w; }
        }

        // Built from the current text each time it is read.
        public TMP_TextInfo textInfo
        {
            get
            {
                TMP_TextInfo info = new TMP_TextInfo();
                List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
                foreach (Match match in LinkTag.Matches(m_text ?? ""))
                {
                    links.Add(new TMP_LinkInfo(this, match.Groups[1].Value));
                }
                info.linkInfo = links.ToArray();
                info.linkCount = links.Count;
                return info;
            }
        }

        private string VisibleText()
        {
            return AnyTag.Replace(m_text ?? "", "");
        }

        // Lines after greedy word wrapping at the rect's width less the margins (no wrapping when
        // that width is not positive).
        private int LineCount()
        {
            string visible = VisibleText();
            if (visible.Length == 0)
            {
                return 0;
            }
            RectTransform rt = rectTransform;
            float available = rt == null ? 0f : rt.rect.width - m_margin.x - m_margin.z;
            int maxCharacters = available > 0f ? Mathf.Max(1, (int)(available / (CharacterWidth * m_fontSize))) : int.MaxValue;
            int lines = 0;
            foreach (string paragraph in visible.Split('\n'))
            {
                lines++;
                int used = 0;
                foreach (string word in paragraph.Split(' '))
                {
                    int needed = used == 0 ? word.Length : used + 1 + word.Length;
                    if (needed <= maxCharacters || used == 0)
                    {
                        used = needed;
                        while (used > maxCharacters)
                        {
                            lines++;
                            used -= maxCharacters;
                        }
                    }
                    else
                    {
                        lines++;
                        used = word.Length;
                    }
                }
            }
            return lines;
        }
    }
}
