/*
 * Builds the WPF main window's view model and wires its error, warning and info messages to modal
 * message boxes. Its activation request opens the NorlaRa activation dialog and then reads the
 * licence state again.
 */
using briveZa.Data;
using briveZa.Properties;
using briveZa.ViewModels;
using NorlaRa;
using System.Windows;

namespace briveZa
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            var viewModel = new MainWindowViewModel();
            viewModel.ErrorMessageCallback = s => MessageBox.Show(s, Strings.Fehler, MessageBoxButton.OK, MessageBoxImage.Error);
            viewModel.WarningMessageCallback = s => MessageBox.Show(s, Strings.Warnung, MessageBoxButton.OK, MessageBoxImage.Warning);
            viewModel.InfoMessageCallback = s => MessageBox.Show(s, Strings.Info, MessageBoxButton.OK, MessageBoxImage.Information);
            viewModel.ActivateLicenseCallBack = () =>
            {
                new NorlaRaControl(null).ShowActivationWindow(BELSAVELMapiLicense.PossibleProgNames);
                // Reading again after the dialog returns updates IsActivated whether or not
                // activation succeeded.
                Program.ReadLicence();
            };
            DataContext = viewModel;
        }
    }
}
