/*
 * Grades forms, reports, their controls and multi-step scenarios against a throwaway answer set.
 * Each test builds check data with Data, Item, Cond and Flags. It then has set.Grade make a
 * submission changed through a lambda: controls renamed, attributes set, events removed or module
 * text rewritten with EditModule. Passed points or exact failure messages are then read by item
 * name. Scenario items run their conditions in order, so a form opened or a box shown by one
 * condition is what the next one acts on. The later tests also check that no input or message box
 * survives grading.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Check;
using Xunit;
using static AccessCMTests.Kit;

namespace AccessCMTests
{
    /// <summary>
    /// 폼, 보고서, 컨트롤 조건과 시나리오 (폼을 열고 이벤트를 실행하고 입력 상자에 답한다)
    /// </summary>
    public class FormTests
    {
        [Fact]
        public void IsEqualForm_ComparesFormPropertiesWithAnOptionalMessage()
        {
            // All three items read the same form; the third adds its own message, which replaces
            // the generated failure text when the item fails.
            XElement data = Data("폼",
                Item("원본", 1, Cond("IsEqualForm", "고객관리", Flags("IsEqualForm", "레코드 원본", "기본 보기"), "")),
                Item("캡션", 1, Cond("IsEqualForm", "고객관리", Flags("IsEqualForm", "캡션"), "")),
                Item("캡션 메시지", 1, Cond("IsEqualForm", "고객관리", Flags("IsEqualForm", "캡션"), "폼 제목을 확인하세요.")));

            using (TempSet set = new TempSet(data))
            {
                // Only the caption changes, so 원본, which checks the record source and default
                // view, still passes.
                CheckResultItem result = set.Grade(db => db.Named("Form", "고객관리").SetAttributeValue("Caption", "고객 정보"));

                result.Passed("원본", 1);
                result.Failed("캡션", "캡션 속성의 값('고객 정보')이 정답('고객 관리')과 다릅니다.");
                result.Failed("캡션 메시지", "폼 제목을 확인하세요.");
            }
        }

        [Fact]
        public void IsEqualControlFormatInForm_FindsControlsByNameOrCaption()
        {
            // 고객 목록 is a caption and txt이름 is a name; the caption lookup still works after the
            // label is renamed, and 주문 보기 no longer matches once cmd주문's caption becomes 주문.
            XElement data = Data("컨트롤 형식",
                Item("캡션으로", 1, Cond("IsEqualControlFormatInForm", "고객관리", "고객 목록", Flags("IsEqualControlFormatInForm", "캡션", "문자색"))),
                Item("이름으로", 1, Cond("IsEqualControlFormatInForm", "고객관리", "txt이름", Flags("IsEqualControlFormatInForm", "형식", "배경색"))),
                Item("없는 캡션", 1, Cond("IsEqualControlFormatInForm", "고객관리", "주문 보기", Flags("IsEqualControlFormatInForm", "캡션"))));

            using (TempSet set = new TempSet(data))
            {
                CheckResultItem result = set.Grade(db =>
                {
                    XElement form = db.Named("Form", "고객관리");
                    form.Named("Control", "lbl제목").SetAttributeValue("Name", "lbl타이틀");
                    // As an Access colour, 255 is red plus 256 times green plus 65536 times blue
                    // with only red set, so the message shows it as #FF0000 against the answer's
                    // white.
                    form.Named("Control", "txt이름").SetAttributeValue("BackColor", 255);
                    form.Named("Control", "cmd주문").SetAttributeValue("Caption", "주문");
                });

                result.Passed("캡션으로", 1);
                result.Failed("이름으로", "txt이름 컨트롤의 배경색 속성('#FF0000')이 정답('#FFFFFF')과 다릅니다.");
                result.Failed("없는 캡션", "고객관리 폼에 캡션이 주문 보기인 컨트롤이 없습니다.");
            }
        }

        [Fact]
        public void IsEqualControlDataAndEtcInForm_AcceptsAReorderedSwitchOnly()
        {
            XElement data = Data("컨트롤 데이터",
                Item("목록", 1, Cond("IsEqualControlDataAndEtcInForm", "고객관리", "cbo등급",
                    Flags("IsEqualControlDataAndEtcInForm", "컨트롤 종류", "행 원본", "행 원본 유형", "바운드 열", "탭 인덱스"))),
                Item("순서만 바꾼 Switch", 1, Cond("IsEqualControlDataAndEtcInForm", "고객관리", "txt구분", Flags("IsEqualControlDataAndEtcInForm", "컨트롤 원본"))),
                Item("다른 Switch", 1, Cond("IsEqualControlDataAndEtcInForm", "주문관리", "txt크기", Flags("IsEqualControlDataAndEtcInForm", "컨트롤 원본"))),
                Item("함수를 부르는 Switch", 1, Cond("IsEqualControlDataAndEtcInForm", "고객관리", "txt등급", Flags("IsEqualControlDataAndEtcInForm", "컨트롤 원본"))),
                Item("원본이 없는 컨트롤", 1, Cond("IsEqualControlDataAndEtcInForm", "고객관리", "txt메모", Flags("IsEqualControlDataAndEtcInForm", "컨트롤 원본"))));

            using (TempSet set = new TempSet(data))
            {
                CheckResultItem result = set.Grade(db =>
                {
                    // The answer's Switch for txt구분, as the later messages show, has the pairs
                    // >=60 노년, >=20 성인, True 미성년; the submission lists the same three pairs in
                    // another order and passes. A changed value, a different test expression, or a
                    // Switch where the answer has none all fail.
                    db.Named("Control", "txt구분").SetAttributeValue("ControlSource", "=Switch([나이]>=20,\"성인\",[나이]>=60,\"노년\",True,\"미성년\")");
                    db.Named("Control", "txt크기").SetAttributeValue("ControlSource", "=Switch([금액]>=10000,\"큰 주문\",True,\"보통 주문\")");
                    db.Named("Control", "txt등급").SetAttributeValue("ControlSource", "=Switch(Left([이름],2)=\"홍길\",\"최우수\",True,\"없음\")");
                    db.Named("Control", "txt메모").SetAttributeValue("ControlSource", "=Switch([나이]>=20,\"성인\",True,\"미성년\")");
                });

                result.Passed("목록", 1);
                result.Passed("순서만 바꾼 Switch", 1);
                result.Failed("다른 Switch", "txt크기 컨트롤의 컨트롤 원본 속성('=Switch([금액]>=10000,\"큰 주문\",True,\"보통 주문\")')"
                    + "이 정답('=Switch([금액]>=10000,\"큰 주문\",True,\"작은 주문\")')과 다릅니다.");
                result.Failed("함수를 부르는 Switch", "txt등급 컨트롤의 컨트롤 원본 속성('=Switch(Left([이름],2)=\"홍길\",\"최우수\",True,\"없음\")')"
                    + "이 정답('=Switch(Left([등급],1)=\"A\",\"우수\",True,\"보통\")')과 다릅니다.");
                // An empty answer source is quoted as '' in the message.
                result.Failed("원본이 없는 컨트롤", "txt메모 컨트롤의 컨트롤 원본 속성('=Switch([나이]>=20,\"성인\",True,\"미성년\")')이 정답('')과 다릅니다.");

                // 정답의 항목을 되풀이하거나 정답에 없는 항목을 덧붙인 Switch
                result = set.Grade(db =>
                {
                    // A second grading shows that reordering is all that is forgiven: a repeated
                    // pair that also drops one of the answer's pairs fails, and so does an extra
                    // pair added after the answer's pairs.
                    db.Named("Control", "txt구분").SetAttributeValue("ControlSource", "=Switch([나이]>=60,\"노년\",[나이]>=60,\"노년\",[나이]>=20,\"성인\")");
                    db.Named("Control", "txt크기").SetAttributeValue("ControlSource", "=Switch([금액]>=10000,\"큰 주문\",True,\"작은 주문\",[금액]<0,\"환불\")");
                });
                result.Failed("순서만 바꾼 Switch", "txt구분 컨트롤의 컨트롤 원본 속성('=Switch([나이]>=60,\"노년\",[나이]>=60,\"노년\",[나이]>=20,\"성인\")')"
                    + "이 정답('=Switch([나이]>=60,\"노년\",[나이]>=20,\"성인\",True,\"미성년\")')과 다릅니다.");
                result.Failed("다른 Switch", "txt크기 컨트롤의 컨트롤 원본 속성('=Switch([금액]>=10000,\"큰 주문\",True,\"작은 주문\",[금액]<0,\"환불\")')"
                    + "이 정답('=Switch([금액]>=10000,\"큰 주문\",True,\"작은 주문\")')과 다릅니다.");
            }
        }

        [Fact]
        public void IsEqualReport_ComparesReportProperties()
        {
            XElement data = Data("보고서",
                Item("원본", 1, Cond("IsEqualReport", "고객보고서", Flags("IsEqualReport", "레코드 원본"))),
                Item("캡션", 1, Cond("IsEqualReport", "고객보고서", Flags("IsEqualReport", "캡션"))));

            using (TempSet set = new TempSet(data))
            {
                CheckResultItem result = set.Grade(db => db.Named("Report", "고객보고서").SetAttributeValue("Caption", "보고서"));

                result.Passed("원본", 1);
                // Report messages put the values in parentheses without the single quotes that the
                // form messages use.
                result.Failed("캡션", "캡션 속성의 값(보고서)이 정답(고객 보고서)과 다릅니다.");
            }
        }

        [Fact]
        public void HasControl_FindsTheControlThatTheFoundControlChecksRead()
        {
            // HasControl finds a control, and the ActionCheckFoundControl conditions after it in
            // the same item check that control; a control can be found by its caption too.
            XElement data = Data("컨트롤 찾기",
                Item("단추", 1, Cond("HasControl", "FORMS", "고객관리", "cmd주문"),
                    Cond("ActionCheckFoundControlProperty", Flags("ActionCheckFoundControlProperty", "컨트롤 종류", "탭 인덱스"), "")),
                Item("제목", 1, Cond("HasControl", "FORMS", "고객관리", "고객 목록"),
                    Cond("ActionCheckFoundControlFormatProperty", Flags("ActionCheckFoundControlFormatProperty", "캡션", "배경색"), "")),
                Item("제목 색", 1, Cond("HasControl", "FORMS", "고객관리", "고객 목록"),
                    Cond("ActionCheckFoundControlFormatProperty", Flags("ActionCheckFoundControlFormatProperty", "문자색"), "제목 글자색이 다릅니다.")),
                Item("보고서 컨트롤", 1, Cond("HasControl", "REPORTS", "고객보고서", "txt인원")));

            using (TempSet set = new TempSet(data))
            {
                CheckResultItem result = set.Grade(db =>
                {
                    XElement title = db.Named("Control", "lbl제목");
                    title.SetAttributeValue("Name", "lbl타이틀");     // 캡션으로 찾아 사용자 쪽 이름을 쓴다
                    title.SetAttributeValue("ForeColor", 255);
                    // Removing txt인원 makes the report item fail at the HasControl step, with a
                    // message that quotes both names.
                    db.Named("Control", "txt인원").Remove();
                });

                result.Passed("단추", 1);
                result.Passed("제목", 1);
                // Only the foreground colour changed, so 제목, which checks the caption and
                // background, passes while 제목 색 fails with its custom message.
                result.Failed("제목 색", "제목 글자색이 다릅니다.");
                result.Failed("보고서 컨트롤", "'고객보고서' 보고서에 'txt인원' 컨트롤이 없습니다.");
            }
        }

        [Fact]
        public void CanWorkControlEventInForm_RunsTheButtonsEventProcedure()
        {
            // Each item clicks a button and expects the 주문관리 form to open. cmd입력 loses its
            // OnClick, so its item reports the event as unwritten rather than the form as
            // unopened.
            XElement data = Data("이벤트",
                Item("폼 열기", 1, Cond("CanWorkControlEventInForm", "고객관리", "cmd주문", "OnClick", "폼 열기", "주문관리")),
                Item("다른 동작", 1, Cond("CanWorkControlEventInForm", "고객관리", "cmd보고서", "OnClick", "폼 열기", "주문관리")),
                Item("이벤트 없음", 1, Cond("CanWorkControlEventInForm", "고객관리", "cmd입력", "OnClick", "폼 열기", "주문관리")));

            using (TempSet set = new TempSet(data))
            {
                CheckResultItem result = set.Grade(db => db.Named("Control", "cmd입력").Attribute("OnClick").Remove());

                result.Passed("폼 열기", 1);
                result.Failed("다른 동작", "주문관리 폼이 열리지 않았습니다.");     // 보고서를 여는 단추
                result.Failed("이벤트 없음", "cmd입력 컨트롤의 OnClick 이벤트가 작성되지 않았습니다.");
            }
        }

        [Fact]
        public void ControlEvents_RunMacrosAndFocusEvents()
        {
            // An event can be a named macro, an embedded macro or a procedure, and the answer and
            // the submission need not use the same kind as long as the outcome matches.
            XElement data = Data("매크로",
                Item("매크로", 1, Cond("CanWorkControlEventInForm", "고객관리", "cmd매크로", "OnClick", "폼 열기", "주문관리")),
                Item("포함된 매크로", 1, Cond("CanWorkControlEventInForm", "고객관리", "cmd포함", "OnClick", "폼 열기", "주문관리")),
                Item("포커스", 1,
                    Cond("ActionFormOpen", "고객관리", "폼 보기"),
                    Cond("ActionRunControlEvent", "고객관리", "txt메모", "OnGotFocus")),
                Item("매크로 대신 프로시저", 1,        // 정답은 매크로, 사용자는 Cancel 인자를 받는 프로시저
                    Cond("ActionFormOpen", "고객관리", "폼 보기"),
                    Cond("ActionRunControlEvent", "고객관리", "txt이름", "BeforeUpdate")));

            using (TempSet set = new TempSet(data))
            {
                CheckResultItem result = set.Grade(db =>
                {
                    // The embedded macro now opens a report, so 주문관리 never opens.
                    db.Named("Control", "cmd포함").SetAttributeValue("OnClickEmMacro", "DoCmd.OpenReport \"고객보고서\"");
                    // Replaces a line of the GotFocus procedure with Err.Raise 13, so running
                    // OnGotFocus hits runtime error 13.
                    db.EditModule("고객관리", "s = \"메모\"", "Err.Raise 13");
                    db.Named("Control", "txt이름").SetAttributeValue("BeforeUpdate", "[Event Procedure]");
                    // Inserts a BeforeUpdate procedure ahead of txt메모_GotFocus. Its Cancel As
                    // Integer parameter fits the parser's name-As-type form, and Cancel = 0 parses
                    // as an assignment, so the procedure runs.
                    db.EditModule("고객관리", "Private Sub txt메모_GotFocus()", "Private Sub txt이름_BeforeUpdate(Cancel As Integer)\n    Cancel = 0\nEnd Sub\n\nPrivate Sub txt메모_GotFocus()");
                });

                result.Passed("매크로", 1);
                result.Failed("포함된 매크로", "주문관리 폼이 열리지 않았습니다.");
                // StartsWith pins the event, the error heading and the error number, and leaves
                // the rest of the runtime error text open.
                Assert.StartsWith("txt메모 컨트롤의 OnGotFocus 이벤트를 실행하는 과정에서 오류가 발생했습니다.\r\n오류 내용: 런타임 오류 '13'", result.Find("포커스").Description);
                result.Passed("매크로 대신 프로시저", 1);
            }
        }

        [Fact]
        public void Scenario_RunsItsActionsInTurn_SelectsTheBoundValue_AndAnEventErrorFailsWithItsMessage()
        {
            // 고객 관리 takes one form through opening, a property check, choosing a list entry, a
            // report button, an input-box button answered with 홍길동 and the form's OnLoad, all in
            // one item worth 10.
            XElement data = Data("시나리오",
                Item("고객 관리", 10,
                    Cond("ActionFormOpen", "고객관리", "폼 보기"),
                    Cond("ActionCheckFormProperty", "고객관리", Flags("ActionCheckFormProperty", "현재 보기", "레코드 개수", "캡션"), ""),
                    Cond("ActionSelectList", "고객관리", "cbo등급", "우수"),
                    Cond("ActionRunControlEvent", "고객관리", "cmd보고서", "OnClick"),
                    Cond("ActionCheckReportProperty", "고객보고서", Flags("ActionCheckReportProperty", "현재 보기", "페이지 수"), ""),
                    Cond("ActionRunControlEvent", "고객관리", "cmd입력", "OnClick"),
                    Cond("ActionCheckInputBox", "True", "True", "홍길동"),
                    Cond("ActionRunFormEvent", "고객관리", "OnLoad")),
                Item("목록 값", 2,
                    Cond("ActionFormOpen", "고객관리", "폼 보기"),
                    Cond("ActionSelectList", "고객관리", "cbo등급", "우수"),
                    Cond("HasControl", "FORMS", "고객관리", "cbo등급"),
                    Cond("ActionCheckFoundControlProperty", Flags("ActionCheckFoundControlProperty", "값"), "")),
                Item("주문 보기", 5,
                    Cond("ActionFormOpen", "고객관리", "폼 보기"),
                    Cond("ActionRunControlEvent", "고객관리", "cmd주문", "OnClick")));

            using (TempSet set = new TempSet(data))
            {
                CheckResultItem result = set.Grade(db =>
                {
                    db.Named("Control", "cbo등급").SetAttributeValue("BoundColumn", 2);     // 고르면 "A" 대신 "우수"가 값이 된다
                    // cmd주문's OpenForm line now raises error 1000 with a description, and the
                    // failure message repeats that description after 오류 내용.
                    db.EditModule("고객관리", "DoCmd.OpenForm \"주문관리\"", "Err.Raise 1000, \"고객관리\", \"주문 폼을 열 수 없습니다\"");
                });

                // 고객 관리 still passes because none of its checks read the combo's value.
                result.Passed("고객 관리", 10);
                // The found-control check reads the value after the selection, so the changed
                // bound column fails it even though the selection step itself went through.
                result.Failed("목록 값", "값 속성의 값('우수')이 정답('A')과 다릅니다.");
                result.Failed("주문 보기", "cmd주문 컨트롤의 OnClick 이벤트를 실행하는 과정에서 오류가 발생했습니다.\r\n오류 내용: 주문 폼을 열 수 없습니다");
                // The input box answered in 고객 관리 must not be left open after grading.
                Assert.Null(CMEXT.FindInputBoxes());
            }
        }

        [Fact]
        public void ActionRunFormEvent_RunsTheFormsEvent_AndFailsOnAFormThatIsNotOpen()
        {
            // Form-level events: 폼 클릭 must open 주문관리, 폼 로드 loses its OnLoad, and 닫힌 폼 runs a
            // button that closes the form before firing a form event on it. 다음 shows that those
            // failures don't spoil a following plain item, and the last item is met by a
            // Form_BeforeUpdate procedure with a Cancel parameter.
            XElement data = Data("폼 이벤트",
                Item("폼 클릭", 1,
                    Cond("ActionFormOpen", "고객관리", "폼 보기"),
                    Cond("ActionRunFormEvent", "고객관리", "OnClick"),
                    Cond("ActionCheckFormProperty", "주문관리", Flags("ActionCheckFormProperty", "캡션"), "")),
                Item("폼 로드", 1,
                    Cond("ActionFormOpen", "고객관리", "폼 보기"),
                    Cond("ActionRunFormEvent", "고객관리", "OnLoad")),
                Item("닫힌 폼", 1,
                    Cond("ActionFormOpen", "고객관리", "폼 보기"),
                    Cond("ActionRunControlEvent", "고객관리", "cmd주문", "OnClick"),
                    Cond("ActionRunFormEvent", "고객관리", "OnGotFocus")),
                Item("다음", 1, Cond("IsEqualQuery", "성인고객")),
                Item("매크로 대신 프로시저", 1,
                    Cond("ActionFormOpen", "고객관리", "폼 보기"),
                    Cond("ActionRunFormEvent", "고객관리", "BeforeUpdate")));

            using (TempSet set = new TempSet(data))
            {
                CheckResultItem result = set.Grade(db =>
                {
                    db.Named("Form", "고객관리").Attribute("OnLoad").Remove();
                    db.Named("Form", "고객관리").SetAttributeValue("BeforeUpdate", "[Event Procedure]");
                    db.EditModule("고객관리", "Private Sub Form_Click()", "Private Sub Form_BeforeUpdate(Cancel As Integer)\n    Cancel = 0\nEnd Sub\n\nPrivate Sub Form_Click()");
                    // cmd주문 now closes 고객관리 instead of opening 주문관리, so the form event that
                    // follows finds the form closed.
                    db.EditModule("고객관리", "cmd주문_Click()\n    DoCmd.OpenForm \"주문관리\"", "cmd주문_Click()\n    DoCmd.Close acForm, \"고객관리\"");
                });

                result.Passed("폼 클릭", 1);
                result.Failed("폼 로드", "고객관리 폼의 OnLoad 이벤트가 작성되지 않았습니다.");
                result.Failed("닫힌 폼", "'고객관리' 폼이 열리지 않았습니다.");
                result.Passed("다음", 1);
                result.Passed("매크로 대신 프로시저", 1);
            }
        }

        [Fact]
        public void ActionCheckInputBox_AnswersTwoBoxesInARow_ThenTheTypedFormOpens()
        {
            // cmd회원 asks for two answers in turn, and each ActionCheckInputBox answers the box
            // that is showing at that moment; the second answer names the form that is expected to
            // open.
            XElement data = Data("입력 상자",
                Item("카드 폼", 1,
                    Cond("ActionFormOpen", "고객관리", "폼 보기"),
                    Cond("ActionRunControlEvent", "고객관리", "cmd회원", "OnClick"),
                    Cond("ActionCheckInputBox", "True", "True", "홍길동"),
                    Cond("ActionCheckInputBox", "True", "True", "주문관리"),
                    Cond("ActionCheckFormProperty", "주문관리", Flags("ActionCheckFormProperty", "캡션"), "")));

            using (TempSet set = new TempSet(data))
            {
                set.Grade(set.Submit()).Passed("카드 폼", 1);
                // This edit removes the name variable and 회원의 from the second prompt, and the
                // answer's prompt is built from the name 홍길동 typed into the first box, so the
                // prompt comparison fails.
                set.Grade(db => db.EditModule("고객관리", "nm & \" 회원의", "\"")).Failed("카드 폼",
                    "입력 상자의 내용('카드 폼을 입력하세요')이 정답('홍길동 회원의 카드 폼을 입력하세요')과 다릅니다.");
            }
            // After the set is disposed, no message box may remain open.
            Assert.Null(CMEXT.FindMessageBoxes());
        }

        [Fact]
        public void InputBoxLeftOpenByAnItemThatStoppedEarly_IsNotTakenByTheNextItem()
        {
            // The first item stops at its event before any box appears; the second item's event
            // now shows a message box where an input box is expected.
            XElement data = Data("남은 입력 상자",
                Item("이름", 1,
                    Cond("ActionFormOpen", "고객관리", "폼 보기"),
                    Cond("ActionRunControlEvent", "고객관리", "cmd입력", "OnClick"),
                    Cond("ActionCheckInputBox", "True", "True", "홍길동")),
                Item("회원", 1,
                    Cond("ActionFormOpen", "고객관리", "폼 보기"),
                    Cond("ActionRunControlEvent", "고객관리", "cmd회원", "OnClick"),
                    Cond("ActionCheckInputBox", "True", "True", "홍길동")));

            using (TempSet set = new TempSet(data))
            {
                CheckResultItem result = set.Grade(db =>
                {
                    db.Named("Control", "cmd입력").Attribute("OnClick").Remove();
                    // The InputBox call becomes MsgBox "회원", so the box showing at the check is a
                    // message box and the check reports that no input box appeared.
                    db.EditModule("고객관리", "nm = InputBox(\"회원 이름을 입력하세요\", \"회원 확인\")", "MsgBox \"회원\"");
                });

                result.Failed("이름", "cmd입력 컨트롤의 OnClick 이벤트가 작성되지 않았습니다.");
                result.Failed("회원", "입력 상자가 표시되지 않습니다.");
            }
            Assert.Null(CMEXT.FindMessageBoxes());
        }

        [Fact]
        public void MessageBoxLeftOpenByAnEvent_IsClosedBeforeTheNextItem()
        {
            XElement data = Data("메시지",
                Item("메시지", 1,
                    Cond("ActionFormOpen", "고객관리", "폼 보기"),
                    Cond("ActionRunControlEvent", "고객관리", "cmd메시지", "OnClick"),
                    Cond("IsEqualQuery", "성인고객")),
                Item("다음", 1, Cond("IsEqualQuery", "주문합계")));

            var boxes = new List<KeyValuePair<string, int>>();      // (지금 채점하는 항목, 열린 메시지 상자 수)
            string current = null;
            using (TempSet set = new TempSet(data))
            {
                // The progress callback records, at every report, which item is being graded and
                // how many message boxes are open.
                CheckResultItem result = set.Grade(set.Submit(), (item, percent, message, depth) =>
                {
                    if (message != null && message.EndsWith(" 항목을 채점 중입니다."))
                        current = message.Split(' ')[0];
                    IMessageBox[] open = CMEXT.FindMessageBoxes();
                    boxes.Add(new KeyValuePair<string, int>(current, open == null ? 0 : open.Length));
                });

                result.Passed("메시지", 1);
                result.Passed("다음", 1);
            }
            Assert.Contains(boxes, b => b.Key == "메시지" && b.Value == 2);   // 정답 쪽과 사용자 쪽
            // The first report for 다음 must already see no message box, so boxes left by the
            // previous item are closed before it starts; First also fails the test if 다음 is never
            // reported.
            Assert.Equal(0, boxes.First(b => b.Key == "다음").Value);
            Assert.Null(CMEXT.FindMessageBoxes());
        }
    }
}
