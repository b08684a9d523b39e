/*
 * Holds two bindable message numbers, defaulting to 1 and 2, and two bindable flags that start as
 * not started and not finished. Every setter stores the value and then raises a change
 * notification, even when the value is unchanged.
 */
namespace BrileBex.UI.ViewModels
{
    public class ResetMessageStateViewModel : BaseViewModel
    {
        private int fromMessageNumber = 1;

        public int FromMessageNumber
        {
            get { return fromMessageNumber; }
            set
            {
                fromMessageNumber = value;
                // The notified name must match the property name exactly, or bound views will not
                // refresh.
                OnPropertyChanged("FromMessageNumber");
            }
        }
        
        private int toMessageNumber = 2;

        public int ToMessageNumber
        {
            get { return toMessageNumber; }
            set
            {
                toMessageNumber = value;
                OnPropertyChanged("ToMessageNumber");
            }
        }

        private bool isNotStarted = true;

        public bool IsNotStarted
        {
            get { return isNotStarted; }
            // Setting this flag does not change IsFinished, so callers must update both flags
            // themselves.
            set { isNotStarted = value; OnPropertyChanged("IsNotStarted"); }
        }

        private bool isFinished = false;

        public bool IsFinished
        {
            get { return isFinished; }
            set { isFinished = value; OnPropertyChanged("IsFinished"); }
        }

    }
}
