/*
 * Defines the handler signature that is called with the SurveyButton that was tapped.
 */
namespace BELLABEX.Custom.Controls
{
    public delegate void OnSurveyButtonTappedHandler( SurveyButton button );
}
