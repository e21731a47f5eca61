/*
 * Adds a page to the form and deletes it on undo. It passes -1 rather than a stored index, and
 * what that position means is up to FormControl.AddPage.
 */
namespace Telranor.Forms.Undo {

    internal class InsertPageCommand : ICommand {
        private FormControl _form;
        private PageControl _page;

        public InsertPageCommand(FormControl form, PageControl page) {
            _form = form;
            _page = page;
        }

        public void Execute() {
            _form.AddPage(_page, -1);
        }

        public void UnExecute() {
            _form.DeletePage(_page);
        }

        public int Count {
            get {
                return 1;
            }
        }
    }
}
