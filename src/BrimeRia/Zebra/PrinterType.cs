/*
 * Lists printer connection kinds and label sizes, with each label name prefixed by its printer
 * model.
 */
namespace BrimeRia.Zebra
{
    public enum PrinterType
    {
        BT, Network
    }
    public enum LabelType
    {
        QLN_1AndHalfBy2, QLN_1By2,
        ZD_12By55mm, ZD_25By55mm, ZD_1By2, ZD_1By1andquarter, ZD_25By40mm, ZD_27By40mm,
        ZD_25By47mm,ZD_31By57mm, ZD_50By40mm, ZD_22By31mm, ZD_35By88mm
    }
}
