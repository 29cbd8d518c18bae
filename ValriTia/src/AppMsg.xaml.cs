/*
 * A small modal message window. Callers set appNotif in an object initializer, after the
 * constructor has run, so the text is shown when the window loads.
 */
using System.Windows;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for AppMsg.xaml
    /// </summary>
    public partial class AppMsg : Window
    {
        public string appNotif = "";

        public AppMsg()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtMessage.Text = appNotif;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
