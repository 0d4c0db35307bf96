using MonoMac.Foundation;

namespace Wellevia
{
    partial class ShiftPro
    {
        void ReleaseDesignerOutlets ()
        {
        }
    }
}
