/*
 * Declares two small enumerations, a four-member Coordinate set and a single-member Menace set.
 */
namespace MimeRia.Engine
{
	public enum Coordinate { mx, x, mz, z }
	public enum Menace { Faille }

}
