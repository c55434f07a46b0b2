/*
 * Lists six block kinds; Hub is value 0 and so the default.
 */
namespace MimeRia.Room
{
	public enum BlocKind { Hub, Corridor, UtilitarySmall, UtilitaryBig, Forage, Circle }
}
