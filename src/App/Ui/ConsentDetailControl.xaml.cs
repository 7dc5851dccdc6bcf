/*
 * Code-behind for a Button subclass that only loads its XAML-defined content.
 */
namespace App.Ui
{
    using System.Windows;
    using System.Windows.Controls;

    public sealed partial class StyledButton : Button
    {
        public StyledButton()
        {
            InitializeComponent();
        }
    }
}
