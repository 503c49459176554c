/*
 * Lists the input kinds for entry controls, numbered in steps of ten, and the keyboard an entry
 * uses; for the keyboard, Unknown is the zero default.
 */
using Xamarin.Forms;

namespace Shared.Controls.Entries
{
	public enum TypeOfInput
    {
        None = 0,
        Numeric = 10,
        Currency = 20,
        Phone = 30,
        CreditCard = 40,
        ExpirationDate = 50,
        Integer = 60
    }

	public enum TypeOfKeyboard
	{
		Unknown,

		Application,
		
		OS
	}
}
