/*
 * Checks that the CardLow form's m_chckMssg and m_chckSound boxes start from the printer file's
 * message and sound lines, and that unticking sound is saved for the printer.
 */
using System.Windows.Forms;
using CaldeNix;
using DemoCSharp;
using Xunit;

namespace Tests
{
    public class CardLowTests : PrinterFolder
    {
        [Fact]
        public void BoxesShowAndChangeThePrintersSettings()
        {
            Printer("cs-270", "message 1\nsound 1\n");
            using (CardLow form = new CardLow("cs-270"))
            {
                form.Show();
                CheckBox mssg = (CheckBox)form.Controls.Find("m_chckMssg", true)[0];
                CheckBox sound = (CheckBox)form.Controls.Find("m_chckSound", true)[0];
                Assert.True(mssg.Checked);
                Assert.True(sound.Checked);

                sound.Checked = false;
            }
            // bySenSound starts at 1, so reading back 0 shows the query overwrote it after the
            // using block disposed the form.
            byte bySenMssg = 0, bySenSound = 1;
            Assert.Equal(0u, PelnovanApi.PELNOVAN_QueryCardLowSettings("cs-270", ref bySenMssg, ref bySenSound));
            Assert.Equal((1, 0), (bySenMssg, bySenSound));
        }
    }
}
