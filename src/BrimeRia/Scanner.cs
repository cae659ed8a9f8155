/*
 * Contract for a scanner driven by read, enable, disable and configuration calls.
 */
using BrimeRia;

namespace BrimeRia
{
    public interface Scanner
    {
        void Read();
        void Enable();
        void Disable();
        void SetConfig(ScannerConfig a_config);
    }
}
