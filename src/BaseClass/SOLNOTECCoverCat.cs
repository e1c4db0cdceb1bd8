/*
 * The kind of a cover: a drapery (shade) or a garage door.
 */
namespace SOLNOTEC.BaseClass
{
	public enum SOLNOTECCoverCat { drapery, garagedoor }
}
