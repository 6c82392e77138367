/*
 * Holds a person's id and names for binding; FullName and ToString both join the first and last
 * name with a space.
 */
namespace TalveVio.Mobile.ViewModels
{
    public class PersonViewModel : BindableViewModel
    {
        private string firstName, id, lastName;

        public string FirstName
        {
            get => firstName;
            set
            {
                SetProperty(ref firstName, value);
                // FullName has no field of its own, so each name setter raises its change too; a
                // null name joins as empty, so null and "Lee" give " Lee".
                RaisePropertyChanged(nameof(FullName));
            }
        }

        public string FullName { get => FirstName + " " + LastName; }

        public string Id
        {
            get => id;
            set => SetProperty(ref id, value);
        }

        public string LastName
        {
            get => lastName;
            set
            {
                SetProperty(ref lastName, value);
                RaisePropertyChanged(nameof(FullName));
            }
        }

        public override string ToString()
        {
            return FirstName + " " + LastName;
        }
    }
}
