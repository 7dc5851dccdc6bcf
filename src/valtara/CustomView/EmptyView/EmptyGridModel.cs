/*
 * Holds the title, description and image path for an empty-state grid. The parameterless form
 * stays Hidden with empty strings, while the three-argument form fills the fields and sets
 * Visible.
 */
namespace valtara.CustomView.EmptyView
{
    using System.Windows;

    public class EmptyGridModel
    {
        public string Title = "";
        public string Description = "";
        public string ImagePath = "";
        public Visibility visibility = Visibility.Hidden;

        public EmptyGridModel()
        {

        }

        public EmptyGridModel(string title, string description, string imagePath)
        {
            this.Title = title;
            this.Description = description;
            this.ImagePath = imagePath;
            this.visibility = Visibility.Visible;
        }
    }
}
