using MonoMac.Foundation;

namespace Wellevia
{
    partial class UpdatePaymentDetails
    {
        void ReleaseDesignerOutlets ()
        {
        }
    }
}
