namespace Shared.Controls.Pages
{
    /// <summary>
    /// The same page as MOBIContentPage under the name some option pages use.
    /// </summary>
    public class ELRANEXContentPage : MOBIContentPage
    {
    }
}
