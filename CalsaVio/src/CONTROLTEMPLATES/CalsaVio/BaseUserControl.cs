namespace CalsaVio.CONTROLTEMPLATES.CalsaVio
{
    /// <summary>
    /// Empty type; it shares only its name with CalsaVio.Core.BaseUserControl.
    /// </summary>
    public class BaseUserControl
    {
       
    }
}
