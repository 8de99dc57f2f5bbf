using System.Windows;
namespace Gifster.Views
{
    /// <summary>
    /// Empty code-behind class so the resource dictionary can be given a class type.
    /// </summary>
    public partial class MainWindowResourcesClass : ResourceDictionary
    {

    }
}
