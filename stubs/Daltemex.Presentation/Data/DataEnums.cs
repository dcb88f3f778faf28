// Stand-in for the layout engine's data-format kinds (Daltemex.Presentation.Data): the names the designers use.
namespace Daltemex.Presentation.Data
{
    public enum DataFormatDescriptorKind
    {
        Culture,
        Currency,
        CustomDateTime,
        CustomNumeric,
        Date,
        DateTime,
        General,
        Number,
        Numeric,
        Percentage,
        RoundingNumeric,
        Scientific,
        Text,
        Time,
    }
}
