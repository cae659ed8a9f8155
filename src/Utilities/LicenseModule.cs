/*
 * Holds the name, description and image URL of one license module as plain properties. Setters
 * store values as given, with no checks and no change notification.
 */
namespace Utilities
{
    public class LicenseModule
    {
        private string name;
        private string description;
        private string image;

        public string ModuleName
        {
            get { return name; }
            set
            {
                name = value;
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                description = value;
            }
        }

        public string ImageURL
        {
            get { return image; }
            set
            {
                image = value;
            }
        }
    }
}
