// Stand-in for Xceed.Wpf.Toolkit.MaskedTextBox of the Extended WPF Toolkit, which no registry here serves.
// A plain TextBox: admCustomers.xaml places it and its code uses Text only.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class MaskedTextBox : TextBox
    {
    }
}
