/*
 * A permission of an app, by id and name, with flags for whether it is required and whether it is
 * read-only.
 */
namespace Privevex.Noah.Public.Model
{
    public class AppPermission
    {
        public int PermissionID { get; set; }

        public string Name { get; set; }

        public bool Required { get; set; }

        public bool ReadOnly { get; set; }
    }
}
