/*
 * Names two data formats, columns and JSON, for the sim data code.
 */
namespace GARLETOR.SimData.Enums
{
    public enum DataFormatTypes
    {
        COLUMNS,
        JSON,
    }
}
