using Xamarin.Forms;

namespace Shared.ViewModels.Dashboards
{
    public partial class CustomerDashboardViewModel
    {
    #region Parameters





    #endregion Parameters

    #region Models



















    #endregion Models

    #region Constants

    #endregion Constants

    #region Requests




























    #endregion Requests

    #region Responses




























    #endregion Responses

    #region Helpers























    #endregion Helpers
    }
}
