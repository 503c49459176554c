/*
 * Parameterless void callback type for keypad request notifications.
 */
namespace Shared.ViewModels.Base
{
    public delegate void OnKeypadRequestHandler();
}
