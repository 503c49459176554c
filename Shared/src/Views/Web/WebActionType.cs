/*
 * Content kinds for web actions: PDF, Html or Image, with Unknown as the zero default.
 */
namespace Shared.Views.Web
{
    public enum WebActionType
    {
        Unknown,
        PDF,
        Html,
        Image
    }
}
