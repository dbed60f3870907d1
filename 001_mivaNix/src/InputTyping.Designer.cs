namespace mivaNix
{
    partial class InputTyping
    {
        /// <summary>
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 디자이너에서 생성한 코드

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다.
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마세요.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_lbAddress = new System.Windows.Forms.Label();
            this.m_tbAddress = new System.Windows.Forms.TextBox();
            this.m_lbAddressDetail = new System.Windows.Forms.Label();
            this.m_tbAddressDetail = new System.Windows.Forms.TextBox();
            this.m_lbFoodMoney = new System.Windows.Forms.Label();
            this.m_lbCustTel = new System.Windows.Forms.Label();
            this.m_lbPayType = new System.Windows.Forms.Label();
            this.m_tbFoodMoney = new System.Windows.Forms.TextBox();
            this.m_tbCustTel = new System.Windows.Forms.TextBox();
            this.m_btPassData = new System.Windows.Forms.Button();
            this.m_rbMoney = new System.Windows.Forms.RadioButton();
            this.m_rbCard = new System.Windows.Forms.RadioButton();
            this.m_rbPayed = new System.Windows.Forms.RadioButton();
            this.m_btInputTypingClose = new System.Windows.Forms.Button();
            this.m_lbAddressExample = new System.Windows.Forms.Label();
            this.m_lbAddressDetailExample = new System.Windows.Forms.Label();
            this.m_tbMemo = new System.Windows.Forms.TextBox();
            this.m_lbMemo = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_lbAddress
            // 
            this.m_lbAddress.AutoSize = true;
            this.m_lbAddress.Location = new System.Drawing.Point(24, 16);
            this.m_lbAddress.Name = "m_lbAddress";
            this.m_lbAddress.Size = new System.Drawing.Size(41, 12);
            this.m_lbAddress.TabIndex = 0;
            this.m_lbAddress.Text = "주소 : ";
            // 
            // m_tbAddress
            // 
            this.m_tbAddress.Location = new System.Drawing.Point(102, 13);
            this.m_tbAddress.Name = "m_tbAddress";
            this.m_tbAddress.Size = new System.Drawing.Size(460, 21);
            this.m_tbAddress.TabIndex = 1;
            // 
            // m_lbAddressDetail
            // 
            this.m_lbAddressDetail.AutoSize = true;
            this.m_lbAddressDetail.Location = new System.Drawing.Point(24, 73);
            this.m_lbAddressDetail.Name = "m_lbAddressDetail";
            this.m_lbAddressDetail.Size = new System.Drawing.Size(69, 12);
            this.m_lbAddressDetail.TabIndex = 2;
            this.m_lbAddressDetail.Text = "상세 주소 : ";
            // 
            // m_tbAddressDetail
            // 
            this.m_tbAddressDetail.Location = new System.Drawing.Point(102, 70);
            this.m_tbAddressDetail.Name = "m_tbAddressDetail";
            this.m_tbAddressDetail.Size = new System.Drawing.Size(460, 21);
            this.m_tbAddressDetail.TabIndex = 3;
            // 
            // m_lbFoodMoney
            // 
            this.m_lbFoodMoney.AutoSize = true;
            this.m_lbFoodMoney.Location = new System.Drawing.Point(24, 159);
            this.m_lbFoodMoney.Name = "m_lbFoodMoney";
            this.m_lbFoodMoney.Size = new System.Drawing.Size(69, 12);
            this.m_lbFoodMoney.TabIndex = 4;
            this.m_lbFoodMoney.Text = "주문 금액 : ";
            // 
            // m_lbCustTel
            // 
            this.m_lbCustTel.AutoSize = true;
            this.m_lbCustTel.Location = new System.Drawing.Point(3, 203);
            this.m_lbCustTel.Name = "m_lbCustTel";
            this.m_lbCustTel.Size = new System.Drawing.Size(93, 12);
            this.m_lbCustTel.TabIndex = 5;
            this.m_lbCustTel.Text = "고객 전화번호 : ";
            // 
            // m_lbPayType
            // 
            this.m_lbPayType.AutoSize = true;
            this.m_lbPayType.Location = new System.Drawing.Point(24, 246);
            this.m_lbPayType.Name = "m_lbPayType";
            this.m_lbPayType.Size = new System.Drawing.Size(69, 12);
            this.m_lbPayType.TabIndex = 6;
            this.m_lbPayType.Text = "결제 방법 : ";
            // 
            // m_tbFoodMoney
            // 
            this.m_tbFoodMoney.Location = new System.Drawing.Point(102, 159);
            this.m_tbFoodMoney.Name = "m_tbFoodMoney";
            this.m_tbFoodMoney.Size = new System.Drawing.Size(460, 21);
            this.m_tbFoodMoney.TabIndex = 7;
            // 
            // m_tbCustTel
            // 
            this.m_tbCustTel.Location = new System.Drawing.Point(102, 200);
            this.m_tbCustTel.Name = "m_tbCustTel";
            this.m_tbCustTel.Size = new System.Drawing.Size(460, 21);
            this.m_tbCustTel.TabIndex = 8;
            // 
            // m_btPassData
            // 
            this.m_btPassData.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this.m_btPassData.Location = new System.Drawing.Point(26, 303);
            this.m_btPassData.Name = "m_btPassData";
            this.m_btPassData.Size = new System.Drawing.Size(245, 23);
            this.m_btPassData.TabIndex = 9;
            this.m_btPassData.Text = "영수증 데이터 생성";
            this.m_btPassData.UseVisualStyleBackColor = false;
            this.m_btPassData.Click += new System.EventHandler(this.m_btPassData_Click);
            // 
            // m_rbMoney
            // 
            this.m_rbMoney.AutoSize = true;
            this.m_rbMoney.Location = new System.Drawing.Point(102, 242);
            this.m_rbMoney.Name = "m_rbMoney";
            this.m_rbMoney.Size = new System.Drawing.Size(75, 16);
            this.m_rbMoney.TabIndex = 10;
            this.m_rbMoney.TabStop = true;
            this.m_rbMoney.Text = "현금 결제";
            this.m_rbMoney.UseVisualStyleBackColor = true;
            // 
            // m_rbCard
            // 
            this.m_rbCard.AutoSize = true;
            this.m_rbCard.Location = new System.Drawing.Point(214, 242);
            this.m_rbCard.Name = "m_rbCard";
            this.m_rbCard.Size = new System.Drawing.Size(75, 16);
            this.m_rbCard.TabIndex = 11;
            this.m_rbCard.TabStop = true;
            this.m_rbCard.Text = "카드 결제";
            this.m_rbCard.UseVisualStyleBackColor = true;
            // 
            // m_rbPayed
            // 
            this.m_rbPayed.AutoSize = true;
            this.m_rbPayed.Location = new System.Drawing.Point(335, 242);
            this.m_rbPayed.Name = "m_rbPayed";
            this.m_rbPayed.Size = new System.Drawing.Size(59, 16);
            this.m_rbPayed.TabIndex = 12;
            this.m_rbPayed.TabStop = true;
            this.m_rbPayed.Text = "선결제";
            this.m_rbPayed.UseVisualStyleBackColor = true;
            // 
            // m_btInputTypingClose
            // 
            this.m_btInputTypingClose.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this.m_btInputTypingClose.Location = new System.Drawing.Point(317, 303);
            this.m_btInputTypingClose.Name = "m_btInputTypingClose";
            this.m_btInputTypingClose.Size = new System.Drawing.Size(245, 23);
            this.m_btInputTypingClose.TabIndex = 13;
            this.m_btInputTypingClose.Text = "창 닫기";
            this.m_btInputTypingClose.UseVisualStyleBackColor = false;
            this.m_btInputTypingClose.Click += new System.EventHandler(this.m_btInputTypingClose_Click);
            // 
            // m_lbAddressExample
            // 
            this.m_lbAddressExample.AutoSize = true;
            this.m_lbAddressExample.Location = new System.Drawing.Point(100, 44);
            this.m_lbAddressExample.Name = "m_lbAddressExample";
            this.m_lbAddressExample.Size = new System.Drawing.Size(207, 12);
            this.m_lbAddressExample.TabIndex = 14;
            this.m_lbAddressExample.Text = "(예시 : 서울시 가상구 예시동 100-1)";
            // 
            // m_lbAddressDetailExample
            // 
            this.m_lbAddressDetailExample.AutoSize = true;
            this.m_lbAddressDetailExample.Location = new System.Drawing.Point(102, 101);
            this.m_lbAddressDetailExample.Name = "m_lbAddressDetailExample";
            this.m_lbAddressDetailExample.Size = new System.Drawing.Size(163, 12);
            this.m_lbAddressDetailExample.TabIndex = 15;
            this.m_lbAddressDetailExample.Text = "(예시 : 예시아파트 101동101호)";
            // 
            // m_tbMemo
            // 
            this.m_tbMemo.Location = new System.Drawing.Point(102, 123);
            this.m_tbMemo.Name = "m_tbMemo";
            this.m_tbMemo.Size = new System.Drawing.Size(460, 21);
            this.m_tbMemo.TabIndex = 17;
            // 
            // m_lbMemo
            // 
            this.m_lbMemo.AutoSize = true;
            this.m_lbMemo.Location = new System.Drawing.Point(24, 123);
            this.m_lbMemo.Name = "m_lbMemo";
            this.m_lbMemo.Size = new System.Drawing.Size(41, 12);
            this.m_lbMemo.TabIndex = 16;
            this.m_lbMemo.Text = "메모 : ";
            // 
            // InputTyping
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.HighlightText;
            this.ClientSize = new System.Drawing.Size(574, 336);
            this.ControlBox = false;
            this.Controls.Add(this.m_tbMemo);
            this.Controls.Add(this.m_lbMemo);
            this.Controls.Add(this.m_lbAddressDetailExample);
            this.Controls.Add(this.m_lbAddressExample);
            this.Controls.Add(this.m_btInputTypingClose);
            this.Controls.Add(this.m_rbPayed);
            this.Controls.Add(this.m_rbCard);
            this.Controls.Add(this.m_rbMoney);
            this.Controls.Add(this.m_btPassData);
            this.Controls.Add(this.m_tbCustTel);
            this.Controls.Add(this.m_tbFoodMoney);
            this.Controls.Add(this.m_lbPayType);
            this.Controls.Add(this.m_lbCustTel);
            this.Controls.Add(this.m_lbFoodMoney);
            this.Controls.Add(this.m_tbAddressDetail);
            this.Controls.Add(this.m_lbAddressDetail);
            this.Controls.Add(this.m_tbAddress);
            this.Controls.Add(this.m_lbAddress);
            this.Name = "InputTyping";
            this.Text = "영수증 데이터 생성";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label m_lbAddress;
        private System.Windows.Forms.TextBox m_tbAddress;
        private System.Windows.Forms.Label m_lbAddressDetail;
        private System.Windows.Forms.TextBox m_tbAddressDetail;
        private System.Windows.Forms.Label m_lbFoodMoney;
        private System.Windows.Forms.Label m_lbCustTel;
        private System.Windows.Forms.Label m_lbPayType;
        private System.Windows.Forms.TextBox m_tbFoodMoney;
        private System.Windows.Forms.TextBox m_tbCustTel;
        private System.Windows.Forms.Button m_btPassData;
        private System.Windows.Forms.RadioButton m_rbMoney;
        private System.Windows.Forms.RadioButton m_rbCard;
        private System.Windows.Forms.RadioButton m_rbPayed;
        private System.Windows.Forms.Button m_btInputTypingClose;
        private System.Windows.Forms.Label m_lbAddressExample;
        private System.Windows.Forms.Label m_lbAddressDetailExample;
        private System.Windows.Forms.TextBox m_tbMemo;
        private System.Windows.Forms.Label m_lbMemo;
    }
}
