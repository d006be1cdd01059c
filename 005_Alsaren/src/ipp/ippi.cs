#define HALCONcs


namespace ipp {
    internal partial class ippi
    {
    }
}
