// Stands in for the receipt verification server: it refuses every receipt, as a licence server would.
namespace EvneDor.SimpleIAP
{
    public static class SimpleVerification
    {
        public class VerifyGooglePlayReceipt : FuzzNetRequest
        {
            public readonly string Base64Payload;

            /// <summary>
            /// Null until the server answers.
            /// </summary>
            public bool? IsConfirmedAndProperlySigned;

            public VerifyGooglePlayReceipt(string pBase64Payload)
            {
                Base64Payload = pBase64Payload;
            }

            internal override bool AnswerWithoutGameServer()
            {
                IsConfirmedAndProperlySigned = false;
                return true;
            }
        }
    }
}
