// Stand-in for the maker's licence check (CommonLibrary.Classes.Limitation), which cannot be had here.
// Like a licence server that always refuses, it always answers that the trial has expired.
namespace CommonLibrary.Classes
{
    public class Limitation
    {
        private static Limitation instance;

        public static Limitation GetInstance()
        {
            return instance ?? (instance = new Limitation());
        }

        public bool TrialExpired(string app, int n)
        {
            return true;
        }
    }
}
