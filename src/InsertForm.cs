/*
 * A fixed-size dialog with a text field set to "1" and OK and Cancel buttons. When the dialog is
 * shown with ShowDialog, each button closes it with its own DialogResult. The caller reads
 * InputField.Text and must parse it, because nothing here checks that the text is a number.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Localization_Editor
{
    /// <summary>
    /// Asks how many rows to insert.
    /// </summary>
    public class InsertForm : Form
    {
        public TextBox InputField;

        public InsertForm()
        {
            Text = "Insert rows";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(224, 72);

            InputField = new TextBox();
            InputField.Location = new Point(12, 12);
            InputField.Size = new Size(200, 20);
            InputField.Text = "1";

            Button OkButton = new Button();
            OkButton.Text = "OK";
            OkButton.Location = new Point(56, 40);
            OkButton.DialogResult = DialogResult.OK;

            Button CancelButton = new Button();
            CancelButton.Text = "Cancel";
            CancelButton.Location = new Point(137, 40);
            CancelButton.DialogResult = DialogResult.Cancel;

            Controls.Add(InputField);
            Controls.Add(OkButton);
            Controls.Add(CancelButton);
            // Enter presses OK and Escape presses Cancel.
            AcceptButton = OkButton;
            // The "this." is needed because the local variable CancelButton hides the form's
            // property of the same name.
            this.CancelButton = CancelButton;
        }
    }
}
