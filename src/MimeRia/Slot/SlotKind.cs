/*
 * Lists five slot kinds; A is value 0 and therefore the default SlotKind.
 */
namespace MimeRia.Slot
{
    public enum SlotKind
    {
	    A,
        forage,
        Circular,
        medicalCenter,
        AtelierCenter
    }
}
