using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Shared.Scanners.Scandit.Services
{
    /// <summary>
    /// Shows the scanner's messages as an alert on the current page and runs the handler once the
    /// alert is dismissed.
    /// </summary>
    public class MessageService : IMessageService
    {
        public async Task ShowAsync(string message, Action handler = null)
        {
            await Application.Current.MainPage.DisplayAlert("", message, "OK");
            handler?.Invoke();
        }
    }
}
