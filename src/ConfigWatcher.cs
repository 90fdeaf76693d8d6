/*
 * Runs the connection check once per TryValidate call and turns its status into a read-only flag
 * and a ValidationCompleted event. Success and NoConflicts count as valid, and any other status
 * sets IsReadOnly to true. The event carries the same validity, so a handler can read either one.
 */
namespace Holders
{
    /// <summary>
    /// The editor's side of the connection check (ConnectionSettings.Check): when the check fails,
    /// the editor is read-only and closes.
    /// </summary>
    public class ConfigWatcher
    {
        public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);

        public class ValidationEventArgs : System.EventArgs
        {
            public ValidationEventArgs(bool isValid)
            {
                IsValid = isValid;
            }

            public bool IsValid { get; private set; }
        }

        private readonly ConnectionSettings settings;

        public ConfigWatcher(ConnectionSettings settings)
        {
            this.settings = settings;
        }

        public event ValidationEventHandler ValidationCompleted;

        public bool IsReadOnly { get; private set; }

        public void TryValidate()
        {
            System.Collections.Generic.List<string> conflicts;
            StatusCode status = settings.Check(out conflicts);
            // The conflicts list is not passed on and only the status decides, so a Refused answer
            // with an empty list is still invalid.
            bool valid = status == StatusCode.Success || status == StatusCode.NoConflicts;
            IsReadOnly = !valid;
            if (ValidationCompleted != null)
            {
                ValidationCompleted(this, new ValidationEventArgs(valid));
            }
        }
    }
}
