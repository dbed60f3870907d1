/*
 * Tests how receipts written to COM3 become orders for FoodShop, and the jobs of the settings
 * window, all on the fixture's shared mivaNix form. Receipt bytes are written into the FIFO. What
 * FoodShop gets by WM_COPYDATA is read back from the copydata file as rows of hwnd, dwData and
 * JSON text. Because the form is shared, each test sets the filter mode it needs and counts
 * Received() before writing, so only new rows are checked. Buttons are clicked on the form's
 * thread, and the message boxes they show are answered with MivaNixApp.Box. The presets and
 * filters uploaded to the receipt server are checked in the stub server's data files.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.MivaNix
{
    /// <summary>Receipts written to the monitored port become orders for FoodShop; the settings window's jobs.</summary>
    [Collection("mivaNix")]
    public class ReceiptTests
    {
        readonly MivaNixApp app;

        public ReceiptTests(MivaNixApp app)
        {
            this.app = app;
            Assert.NotNull(Tests.Support.StubServer.DataDir); // the receipt server at FoodShop.ini's HHD_SERVER
        }

        /// <summary>
        /// Reads a private field of the shared form through reflection.
        /// </summary>
        T Field<T>(string name) { return app.Get<T>(name); }

        void Filter(bool server)
        {
            // Checks one of the two filter-mode radio buttons on the form's thread: true selects
            // the server filter, false the local one.
            app.Ui(() => Field<RadioButton>(server ? "m_rb_UseServerFilter" : "m_rb_NotUseServerFilter").Checked = true);
        }

        /// <summary>Writes the receipt to the port and returns what FoodShop received for it (null: nothing).</summary>
        JObject Receipt(string text, int ms = 15000)
        {
            // The current number of rows; the first new row will be at this index.
            int before = app.Received().Length;
            app.Write(text);
            // Returns null if no row arrives within ms, which is how the tests check that nothing
            // was sent.
            if (!MivaNixApp.WaitFor(() => app.Received().Length > before, ms))
                return null;
            string[] row = app.Received()[before];
            // The target window is Parent (777, from the command line) and dwData is 4.
            Assert.Equal(new[] { MivaNixApp.Parent.ToString(), "4" }, row.Take(2));
            return JObject.Parse(row[2]);
        }

        [Fact]
        public void ServerFilter_SendsTheServersFieldsToFoodShop_EmptyAnswerSendsNothing()
        {
            Filter(true);
            // Cleared first, so the prefix checked afterwards must have been written for this
            // receipt.
            app.Ui(() => Field<Label>("m_lb_CompleteParsingTime").Text = "");
            JObject order = Receipt("주문서\n주소 : 서울 강남구 테헤란로 123\n상세 : 4층\n결제금액 : 15000\n요청 : 문앞\n전화 : 010-1234-5678\n결제 : 카드\n");
            // the server's subjects 0 to 5 under FoodShop's names
            Assert.Equal("{\"주소\":\"서울 강남구 테헤란로 123\",\"상세주소\":\"4층\",\"주문금액\":\"15000\",\"메모\":\"문앞\",\"고객 전화번호\":\"010-1234-5678\",\"결제방법\":\"카드\"}",
                order.ToString(Newtonsoft.Json.Formatting.None));
            Assert.StartsWith("- 마지막 영수증 내용 전송 시간 : ", app.Ui(() => Field<Label>("m_lb_CompleteParsingTime").Text));
            // A text that fits no format: nothing is sent within 5 seconds, and the log names it.
            Assert.Null(Receipt("영수증 아님\n", 5000));
            Assert.Contains("정의 되지 않은 영수증 포멧입니다", app.Log());
        }

        [Fact]
        public void LocalFilter_MatchesTheTargetSplitsTheAddressAndSends()
        {
            // Filter 1 targets "배달주문". Its address is found by search text (method 1). Its amount
            // is found by method 2: one line above the locator "합계", with "원" and "," deleted.
            File.WriteAllText(Path.Combine(app.Dir, "filter.ini"), "[TARGET]\nTARGET=배달주문\n[ADDR]\nmethod=1\nsearchtext=주소:\n[AMOUNT]\nmethod=2\nlocator=합계\nupdown=u\nlineno=1\nspecial1=원\nspecial2=,\n");
            // A second filter whose target does not match the receipt.
            File.WriteAllText(Path.Combine(app.Dir, "filter2.ini"), "[TARGET]\nTARGET=다른가게\n");
            Filter(true);
            Filter(false);
            // Both selections are cleared, so the check at the end shows that the receipt's target
            // picked filter 1.
            app.Ui(() => Field<RadioButton>("m_rb_SelectFilter01").Checked = Field<RadioButton>("m_rb_SelectFilter02").Checked = false);
            JObject order = Receipt("[배달주문]\n주소: 서울 강남구 테헤란로 123 4층\n 15,000원 \n합계\n");
            Assert.NotNull(order);
            // Without the last word: "주소: 서울 강남구 테헤란로 123 4층" gives "서울 강남구 테헤란로 123" as the
            // address, and the whole text as the detail.
            Assert.Equal("서울 강남구 테헤란로 123", (string)order["주소"]);
            Assert.Equal("서울 강남구 테헤란로 123 4층", (string)order["상세주소"]);
            // " 15,000원 " is the line above "합계". Deleting "원" and "," and trimming gives "15000".
            Assert.Equal("15000", (string)order["주문금액"]);
            Assert.True(app.Ui(() => Field<RadioButton>("m_rb_SelectFilter01").Checked));
        }

        /// <summary>
        /// WM_USER (0x400) based messages, sent through MivaNixApp.Send.
        /// </summary>
        const int UM_AUTO_RECEIPT_FILTER_SETTING = 0x400 + 1500, UM_SET_DEFAULT_FILTER_ITEM = 0x400 + 1901;

        /// <summary>Clicks a control as the user does, without waiting for the message box it may show.</summary>
        void Click(string name)
        {
            // BeginInvoke returns at once, so a message box raised by the click does not block the
            // test; Box answers it.
            app.Form.BeginInvoke(new Action(() => ((IButtonControl)Field<Control>(name)).PerformClick()));
        }

        /// <summary>
        /// ESC @ followed by a GS v 0 raster header for n bytes, then the body and a line feed.
        /// declared lets the header claim a length other than the body's.
        /// </summary>
        static byte[] Agency(string text, int declared = -1)
        {
            byte[] body = Encoding.UTF8.GetBytes(text);
            int n = declared < 0 ? body.Length : declared;
            // GS v 0 m xL xH yL yH: a raster block of x * y bytes (x = n, y = 1)
            return new byte[] { 0x1b, 0x40, 0x1d, 0x76, 0x30, 0x00, (byte)(n % 256), (byte)(n / 256), 1, 0 }.Concat(body).Concat(new byte[] { 0x0a }).ToArray();
        }

        /// <summary>
        /// The delivery agency layout: labelled lines ending with the marker line that
        /// CheckSellerexReceiptFormat looks for.
        /// </summary>
        const string AgencyText = "[생각대로 배달대행 접수]\n지번 주소 : 역삼동 1\n도로명 주소 : 테헤란로 123\n상세 주소 : 4층\n주문 금액 : 15000\n메모 : 문앞\n전화번호 : 01012345678\n결제 방법 : 카드\n*위 정보로 생각대로 배달대행 접수됩니다.*";

        [Fact]
        public void AgencyLayout_IsParsedAndSentWhateverTheFilter()
        {
            // A local filter that matches nothing, so the send below comes from the agency layout
            // alone.
            File.WriteAllText(Path.Combine(app.Dir, "filter.ini"), "[TARGET]\nTARGET=없는가게\n");
            Filter(true);
            Filter(false);
            int before = app.Received().Length;
            app.Write(Agency(AgencyText));
            Assert.True(MivaNixApp.WaitFor(() => app.Received().Length > before));
            JObject order = JObject.Parse(app.Received()[before][2]);
            // 주소 takes the lot-number address, not the road-name one.
            Assert.Equal("역삼동 1", (string)order["주소"]);
            Assert.Equal("4층", (string)order["상세주소"]);
            Assert.Equal("15000", (string)order["주문금액"]);
            Assert.Equal("01012345678", (string)order["고객 전화번호"]);
            Assert.Equal("카드", (string)order["결제방법"]);

            before = app.Received().Length;
            app.Write(Agency(AgencyText.Replace("메모 : 문앞", "메모 : 문앞 \"벨\" 금지")));
            Assert.True(MivaNixApp.WaitFor(() => app.Received().Length > before));
            // The quotes in the memo survive into the JSON value.
            Assert.Equal("문앞 \"벨\" 금지", (string)JObject.Parse(app.Received()[before][2])["메모"]);
            // a receipt without one of the labels: no order, and the log says why
            app.Write(Agency(AgencyText.Replace("메모 : 문앞\n", "")));
            Assert.True(MivaNixApp.WaitFor(() => app.Log().Contains("ProcessingSellerexFormatData - Exception Error")));
            // Still one row more than before, so the receipt without a label sent nothing.
            Assert.Equal(before + 1, app.Received().Length);
        }

        [Fact]
        public void PortPassL_PassesTheSameBytesToTheNamedPort()
        {
            string lpt = Path.Combine(app.Dir, "lpt1");
            // The form's current settings with port pass switched to "L" and a file path as the
            // port name.
            global::mivaNix.MainForm.INI_SETTINGS settings = app.Form.GetINISettings;
            settings.sUsePortPassType = "L";
            settings.sPortPass_PortName = lpt;
            app.Form.SetINISettings(settings);
            try
            {
                app.Write("PASS 123\n");
                // The passed bytes land in a file named after the port with ":" appended.
                Assert.True(MivaNixApp.WaitFor(() => File.Exists(lpt + ":") && File.ReadAllText(lpt + ":") == "PASS 123\n"));
            }
            finally
            {
                // Switched back to "N" so later receipts are not passed through.
                settings.sUsePortPassType = "N";
                app.Form.SetINISettings(settings);
            }
        }

        [Fact]
        public void ViewReceiptString_ShowsAReceivedReceiptAsText()
        {
            Filter(true);
            // Opens the settings window, where the view option lives.
            app.Send(UM_AUTO_RECEIPT_FILTER_SETTING);
            app.Ui(() => Field<CheckBox>("m_chkViewReceiptString").Checked = true);
            try
            {
                int before = app.Received().Length;
                app.Write("보기\n주소 : 서울\n");
                // The box shows the receipt with the form's line breaks, and the order is still
                // sent after it.
                Assert.Contains("보기" + Environment.NewLine + "주소 : 서울", MivaNixApp.Box());
                Assert.True(MivaNixApp.WaitFor(() => app.Received().Length > before));
            }
            finally
            {
                // Unchecked again so later receipts do not show a box.
                app.Ui(() => { Field<CheckBox>("m_chkViewReceiptString").Checked = false; app.Form.Close(); });
            }
        }

        [Fact]
        public void ServerPresets_AddAndRemoveSendSetPreset_NoChoiceShowsTheMessage()
        {
            Filter(true);
            ComboBox list = Field<ComboBox>("m_cb_PresetList");
            // The open and close handlers are called around the choice, as when a user picks from
            // the list.
            app.Call("m_cb_PresetList_DropDown", null, null); // picked from the open list
            app.Ui(() => list.SelectedItem = "PresetLotte");
            app.Call("m_cb_PresetList_DropDownClosed", null, null);
            Click("m_bt_AddPrest");
            Assert.Equal("서버 필터 등록을 성공하였습니다.\r\n필터 이름 : PresetLotte", MivaNixApp.Box());
            // The server's preset file gets a row for this shop and the preset.
            Assert.Contains("CC01\tSHOP01\tPresetLotte", Tests.Support.StubServer.Read("receipt_presets.txt"));
            Click("m_bt_RemovePreset");
            Assert.Equal("서버 필터 제거에 성공 하였습니다.\r\n필터 이름 : PresetLotte", MivaNixApp.Box());
            Assert.DoesNotContain("PresetLotte", Tests.Support.StubServer.Read("receipt_presets.txt"));
            // Index 0 counts as no choice, and both buttons answer with a message instead.
            app.Ui(() => list.SelectedIndex = 0);
            Click("m_bt_AddPrest");
            Assert.Equal("추가 할 서버 필터를 선택 해주세요.", MivaNixApp.Box());
            Click("m_bt_RemovePreset");
            Assert.Equal("제거 할 서버 필터를 선택 해주세요.", MivaNixApp.Box());
        }

        [Fact]
        public void SetDefaultFilterItem_AddsOrRemovesPresetsByFoodShopsBaeminKey()
        {
            // Emptied so the presets are compared only with what this message adds.
            File.WriteAllText(Path.Combine(Tests.Support.StubServer.DataDir, "receipt_presets.txt"), "");
            // The preset names registered for CC01/SHOP01, sorted so the order of registration
            // does not matter.
            Func<string[]> presets = () => Tests.Support.StubServer.Read("receipt_presets.txt").Split('\n').Where(l => l.StartsWith("CC01\tSHOP01\t")).Select(l => l.Split('\t')[2]).OrderBy(n => n).ToArray();
            // no FoodShop key at all: no shop key, as when the value is not "N"
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\WOW6432Node\FoodShop", false);
            app.Send(UM_SET_DEFAULT_FILTER_ITEM);
            Assert.Equal(new[] { "PresetLotte", "PresetYoGiYoPC" }, presets());
            File.WriteAllText(Path.Combine(Tests.Support.StubServer.DataDir, "receipt_presets.txt"), "");
            Microsoft.Win32.RegistryKey bm = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WOW6432Node\FoodShop\BM");
            // "N" adds Preset1 to the two presets added in every case.
            bm.SetValue("BM_SHOP_KEY", "N");
            app.Send(UM_SET_DEFAULT_FILTER_ITEM);
            Assert.Equal(new[] { "Preset1", "PresetLotte", "PresetYoGiYoPC" }, presets());
            // A shop key other than "N" gives the same two presets as no key at all.
            bm.SetValue("BM_SHOP_KEY", "BM-1234");
            app.Send(UM_SET_DEFAULT_FILTER_ITEM);
            Assert.Equal(new[] { "PresetLotte", "PresetYoGiYoPC" }, presets());
        }

        [Fact]
        public void DebugRead_Yes_SendsWhatWasTyped_EmptyAddressShowsTheMessage()
        {
            Filter(false);
            int before = app.Received().Length;
            Click("m_btReadTxt");
            // Yes opens the typing form instead of a file dialog.
            Assert.StartsWith("영수증 데이터를 임의로 생성하시겠습니까?", MivaNixApp.Box(DialogResult.Yes));
            Form typing = null;
            Assert.True(MivaNixApp.WaitFor(() => (typing = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(f => f is global::mivaNix.InputTyping && f.Visible)) != null));
            Func<string, Control> control = name => (Control)typing.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(typing);
            // Clicked with an empty address, which gives the message below.
            typing.BeginInvoke(new Action(() => ((Button)control("m_btPassData")).PerformClick()));
            Assert.Equal("주소를 입력해주세요.", MivaNixApp.Box());
            typing.Invoke(new Action(() =>
            {
                control("m_tbAddress").Text = "서울 강남구 테헤란로 123";
                control("m_tbAddressDetail").Text = "4층";
                control("m_tbMemo").Text = "문앞";
                ((Button)control("m_btPassData")).BeginInvoke(new Action(() => ((Button)control("m_btPassData")).PerformClick()));
            }));
            Assert.True(MivaNixApp.WaitFor(() => app.Received().Length > before));
            JObject order = JObject.Parse(app.Received()[before][2]);
            Assert.Equal("서울 강남구 테헤란로 123", (string)order["주소"]);
            Assert.Equal("4층", (string)order["상세주소"]);
            // The test never typed these two values; they come from the typing form.
            Assert.Equal("5000", (string)order["주문금액"]);
            Assert.Equal("현금", (string)order["결제방법"]);
        }

        [Fact]
        public void DebugRead_No_ProcessesTheChosenFileOfDecimalBytesAsAReceipt()
        {
            Filter(true);
            string file = Path.Combine(app.Dir, "receipt.txt");
            // Each byte is written as a decimal number followed by a space, so "\n" becomes "10 ".
            File.WriteAllText(file, string.Concat(Encoding.UTF8.GetBytes("주문서\n주소 : 부산 해운대구 우동 1\n").Select(b => b + " "))); // as the log writes raw data
            int before = app.Received().Length;
            Click("m_btReadTxt");
            // No opens Mono's file dialog instead of the typing form.
            Assert.StartsWith("영수증 데이터를 임의로 생성하시겠습니까?", MivaNixApp.Box(DialogResult.No));
            Form dialog = null;
            Assert.True(MivaNixApp.WaitFor(() => (dialog = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(f => f.GetType().Name == "DialogForm" && f.Visible)) != null));
            // Mono's OpenFileDialog: the file name box and the Open button of the dialog's owner
            FileDialog open = (FileDialog)dialog.GetType().GetField("owner", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(dialog);
            // Private fields of Mono's FileDialog, read through the dialog's owner.
            Func<string, Control> control = name => (Control)typeof(FileDialog).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(open);
            dialog.Invoke(new Action(() =>
            {
                control("fileNameComboBox").Text = file;
                ((Button)control("openSaveButton")).PerformClick();
            }));
            Assert.True(MivaNixApp.WaitFor(() => app.Received().Length > before));
            Assert.Equal("부산 해운대구 우동 1", (string)JObject.Parse(app.Received()[before][2])["주소"]);
        }

        [Fact]
        public void LocalFilterEditing_TryMethodsSaveConfirmClear_EmptyTargetShowsTheMessage()
        {
            Filter(false);
            // Written in local mode so the receipt lands in m_richTextBox for the filter tries
            // below.
            app.Write("가게주문\n주소: 서울 강남구 테헤란로 123 4층\n금액: 15,000원\n합계\n");
            Assert.True(MivaNixApp.WaitFor(() => app.Ui(() => Field<RichTextBox>("m_richTextBox").Text).Contains("가게주문")));
            // Opens the settings window that holds the filter controls.
            app.Send(UM_AUTO_RECEIPT_FILTER_SETTING);
            try
            {
                app.Ui(() =>
                {
                    Field<RadioButton>("m_rb_SelectFilter02").Checked = true;
                    Field<RadioButton>("m_rb_SelectFilter01").Checked = true;
                    // Amount by search text: after "금액:", " 15,000원" with "원" and "," deleted
                    // gives "15000".
                    Field<RadioButton>("m_rb_FilterItem_Amount").Checked = true;
                    Field<TextBox>("m_tb_Target").Text = "가게주문";
                    Field<TextBox>("m_tb_SearchText01").Text = "금액:";
                    Field<TextBox>("m_tb_DeleteText01").Text = "원";
                    Field<TextBox>("m_tb_DeleteText02").Text = ",";
                });
                Click("m_bt_SearchText01_Confirm");
                Assert.Equal("15000", MivaNixApp.Box());
                app.Ui(() =>
                {
                    // Address by locator: one line above "금액:", with "주소:" deleted, gives "서울 강남구
                    // 테헤란로 123 4층".
                    Field<RadioButton>("m_rb_FilterItem_Addr").Checked = true;
                    Field<TextBox>("m_tb_SearchText02").Text = "금액:";
                    Field<RadioButton>("m_rb_SearchText02_Upper").Checked = true;
                    Field<TextBox>("m_tb_SearchText03").Text = "1";
                    Field<TextBox>("m_tb_DeleteText01").Text = "주소:";
                });
                Click("m_bt_SearchText02_Confirm");
                Assert.Equal("서울 강남구 테헤란로 123 4층", MivaNixApp.Box());

                // Saving writes filter.ini and also sends the filter to the receipt server, which
                // stores it under this shop.
                Click("m_bt_SaveLocalFilter");
                Assert.Equal("로컬 필터 정보 저장이 완료되었습니다.", MivaNixApp.Box());
                string ini = File.ReadAllText(Path.Combine(app.Dir, "filter.ini"));
                Assert.Contains("TARGET=가게주문", ini);
                Assert.Contains("locator=금액:", ini);
                Assert.Contains("CC01\tSHOP01\tfilter\t", Tests.Support.StubServer.Read("receipt_filters.txt"));

                // Shows the receipt as the saved filter reads it, one "■" line per item.
                Click("m_bt_ConfirmApplyedLocalFilter");
                string shown = MivaNixApp.Box();
                Assert.Contains("■ 주소 : 서울 강남구 테헤란로 123 4층\r\n", shown);
                Assert.Contains("■ 주문 금액 : 15000\r\n", shown);

                Click("m_bt_ClearUIData");
                Assert.Equal("", app.Ui(() => Field<RichTextBox>("m_richTextBox").Text));
                // With an empty target, saving stops with a message.
                app.Ui(() => Field<TextBox>("m_tb_Target").Text = "");
                Click("m_bt_SaveLocalFilter");
                Assert.Equal("[필터 선택 및 설정]의 포함 기준 문자열이 빈 값입니다.", MivaNixApp.Box());
            }
            finally
            {
                // Closes the settings window even when an assertion fails.
                app.Ui(() => app.Form.Close());
            }
        }

        [Fact]
        public void SaveLocalFilter_ThreeTimes_TheReceiptServerStillAnswers()
        {
            Filter(false);
            app.Ui(() => { Field<RadioButton>("m_rb_SelectFilter01").Checked = true; Field<TextBox>("m_tb_Target").Text = "가게주문"; });
            // Saves three times in a row, then shows that a server-filter receipt is still
            // answered.
            for (int i = 0; i < 3; i++)
            {
                Click("m_bt_SaveLocalFilter");
                Assert.Equal("로컬 필터 정보 저장이 완료되었습니다.", MivaNixApp.Box());
            }
            Filter(true);
            Assert.Equal("서울 중구 세종대로 110", (string)Receipt("주문서\n주소 : 서울 중구 세종대로 110\n")["주소"]);
        }

        [Fact]
        public void AgencyLayoutCheck_OneMarkerOrTruncatedFindsNothing()
        {
            // Called directly with the receipt bytes; "" means the layout was not recognised.
            Func<byte[], string> check = bytes => (string)app.Call("CheckSellerexReceiptFormat", bytes);
            // Without the closing marker line, nothing is found.
            Assert.Equal("", check(Agency(AgencyText.Replace("*위 정보로 생각대로 배달대행 접수됩니다.*", ""))));
            // A header that claims 900 bytes, more than the body holds.
            Assert.Equal("", check(Agency(AgencyText, 900)));
        }

        [Fact]
        public void LocalFilterRules_Method2Down_MissingLocatorLineOrItemGivesEmpty()
        {
            // MEMO is two lines below "요청사항". TELNO's locator is on no line. AMOUNT is three lines
            // above "요청사항", which is the second line.
            File.WriteAllText(Path.Combine(app.Dir, "filter.ini"), "[TARGET]\nTARGET=규칙가게\n"
                + "[MEMO]\nmethod=2\nlocator=요청사항\nupdown=d\nlineno=2\n"
                + "[TELNO]\nmethod=2\nlocator=없는줄\nupdown=d\nlineno=1\n"
                + "[AMOUNT]\nmethod=2\nlocator=요청사항\nupdown=u\nlineno=3\n");
            File.WriteAllText(Path.Combine(app.Dir, "filter2.ini"), "[TARGET]\nTARGET=다른가게\n");
            // Reloaded so the rules just written are the ones used.
            app.Call("ReadLocalFilterInfoFromINI");
            // Fed as characters, as port data would be, to build the receipt's lines.
            app.Call("MakeCharsToStringList", "규칙가게\n요청사항\n----\n 문 앞에 두세요 \n".ToCharArray());
            var results = ((System.Collections.Generic.List<global::mivaNix.SEARCH_RESULT>)app.Call("SearchTextAll", false)).ToDictionary(r => r.subject, r => r.value);
            // Two lines below "요청사항" is " 문 앞에 두세요 ", returned trimmed.
            Assert.Equal("문 앞에 두세요", results["MEMO"]);
            Assert.Equal("", results["TELNO"]);
            Assert.Equal("", results["AMOUNT"]); // above the receipt's first line
            Assert.Equal("", results["PAY_METHOD"]);
            // Six subjects come back, including PAY_METHOD, which the file does not configure.
            Assert.Equal(6, results.Count);
        }
    }
}
