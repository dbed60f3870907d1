/*
 * Collects delivery order input and turns it into one pipe-separated record. The constructor
 * builds the controls, then seeds a default phone, amount and cash payment. The pass button
 * requires both address boxes and puts "0" in an empty amount or phone. It then joins six fields
 * and hands them to the main window's instance. The close button sends nothing.
 */
using System;
using System.Windows.Forms;

namespace mivaNix
{
    public partial class InputTyping : Form
    {
        public InputTyping()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the controls it writes into.
            initControl();
            CenterToParent();
        }

        private void initControl()
        {
            m_tbCustTel.Text = "01012345678";
            m_tbFoodMoney.Text = "5000";
            m_rbMoney.Checked = true;
        }
        private void m_btPassData_Click(object sender, EventArgs e)
        {
            string pstrData = "";
            // An empty address or detail address shows a message and returns before anything is
            // built.
            if (m_tbAddress.Text == null || m_tbAddress.Text.Length < 1)
            {
                System.Windows.Forms.MessageBox.Show("주소를 입력해주세요.");
                return;
            }
            else if (m_tbAddressDetail.Text == null || m_tbAddressDetail.Text.Length < 1)
            {
                System.Windows.Forms.MessageBox.Show("상세 주소를 입력해주세요.");
                return;
            }
            if (m_tbMemo.Text == null || m_tbMemo.Text.Length < 1)
            {
                m_tbMemo.Text = "";
            }
            if (m_tbFoodMoney.Text == null || m_tbFoodMoney.Text.Length < 1)
            {
                m_tbFoodMoney.Text = "0";
            }
            if (m_tbCustTel.Text == null || m_tbCustTel.Text.Length < 1)
            {
                m_tbCustTel.Text = "0";
            }

            // Every field is followed by "|", so with the defaults the record looks like
            // "A|B||5000|01012345678|현금|".
            pstrData += m_tbAddress.Text;
            pstrData += "|";
            pstrData += m_tbAddressDetail.Text;
            pstrData += "|";
            pstrData += m_tbMemo.Text;
            pstrData += "|";
            pstrData += m_tbFoodMoney.Text;
            pstrData += "|";
            pstrData += m_tbCustTel.Text;
            pstrData += "|";
            // If no button is checked, the payment slot stays empty.
            if (m_rbMoney.Checked == true)
            {
                pstrData += "현금";
            }
            else if (m_rbCard.Checked == true)
            {
                pstrData += "카드";
            }
            else if (m_rbPayed.Checked == true)
            {
                pstrData += "선결제";
            }
            pstrData += "|";

            MainForm.GetInstance.SetTypingInfo(pstrData);

            // Setting DialogResult closes a modally shown form and returns OK to the caller.
            this.DialogResult = DialogResult.OK;
        }

        private void m_btInputTypingClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }



    }
}
