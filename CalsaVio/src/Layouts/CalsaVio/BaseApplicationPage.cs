using Microsoft.SharePoint.WebControls;
namespace CalsaVio.Layouts.CalsaVio
{
    /// <summary>
    /// Empty type; it shares only its name with CalsaVio.Core.BaseApplicationPage.
    /// </summary>
    public class BaseApplicationPage
    {
    }
}
