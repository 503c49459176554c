/*
 * Stripe card tokens: CreateToken takes an API key and outputs an error message, while
 * CreateTestToken takes neither.
 */
namespace Shared.ServiceInterfaces
{
    public interface IStripePayment
    {
        string CreateToken(string apiKey, string cardNumber, string expMonth, string expYear, string ccv, out string errorMessage);
        string CreateTestToken(string cardNumber, string expMonth, string expYear, string ccv);
    }
}
