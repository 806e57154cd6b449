/*
 * Shows release notes as read-only, scrollable text in a dialog with a single Close button.
 * Because that button's DialogResult is OK, clicking it closes a form opened with ShowDialog and
 * returns OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DRADEREX.Eclipse.Toolbox
{
  public class ReleaseNotesForm : Form
  {
    private readonly TextBox _textBox;

    public ReleaseNotesForm(string title, string content)
    {
      this.Text = title;
      this.Size = new Size(600, 400);
      this.StartPosition = FormStartPosition.CenterParent;

      _textBox = new TextBox
      {
        Multiline = true,
        ReadOnly = true,
        ScrollBars = ScrollBars.Vertical,
        Text = content,
        Dock = DockStyle.Fill,
        Font = new Font("Segoe UI", 10)
      };

      var closeButton = new Button
      {
        Text = "Close",
        DialogResult = DialogResult.OK,
        Anchor = AnchorStyles.Right,
        Size = new Size(75, 23),
        Location = new Point(510, 8)
      };

      var buttonPanel = new Panel { Dock = DockStyle.Bottom, Height = 40 };

      // Fill is added before Bottom on purpose. WinForms docks the last-added control first, so
      // the panel claims its 40 pixels and the text box fills the rest.
      this.Controls.Add(_textBox);
      this.Controls.Add(buttonPanel);
      // Added once the panel is docked to the form's width, so the right anchor keeps the button
      // at that edge.
      buttonPanel.Controls.Add(closeButton);
    }
  }
}
