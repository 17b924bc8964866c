/*
 * Kinds of a point-of-interest record, with explicit byte values 0 to 3.
 */
namespace Zentevo.Navigation.TomTom
{
    public enum PoiRecordType
    {
        Deleted = 0x00,
        Skipper = 0x01,
        Simple = 0x02,
        Extended = 0x03
    }
}
