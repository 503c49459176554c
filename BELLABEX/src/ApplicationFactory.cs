/*
 * Builds the shared App by pairing a new BrandImperial with a new CustomizerImperial.
 */
using Shared;

namespace BELLABEX
{
    public class ApplicationFactory : IApplicationFactory
    {
        public App Create()
        {
            var brand = new BrandImperial();
            var customizer = new CustomizerImperial();

            return new Shared.App(brand, customizer);
        }
    }
}
