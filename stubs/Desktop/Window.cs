// Stand-in for WeldeniaCustom.Window, the author's Win32 window wrapper (FindWindow, window text,
// child controls, WM_CLOSE, BM_CLICK, process kill). Here it reads the stand-in desktop (StandIn.Desktop).
using System;
using System.Linq;
using StandIn;

namespace WeldeniaCustom
{
    public class Window
    {
        public Window(IntPtr handle, Window parent)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; private set; }

        public string ClassName
        {
            get { return Desktop.Read(Handle, w => w.ClassName, ""); }
        }

        /// <summary>창의 글 (캡션, 정적 텍스트, 편집 상자의 내용)</summary>
        public string Caption
        {
            get { return Desktop.Read(Handle, w => w.Caption, ""); }
        }

        public string Text
        {
            get { return Caption; }
            set { Desktop.SetCaption(Handle, value); }
        }

        /// <summary>소유자 창의 핸들, 없으면 IntPtr.Zero</summary>
        public IntPtr Owner
        {
            get { return Desktop.Read(Handle, w => w.Owner, IntPtr.Zero); }
        }

        public bool Exists
        {
            get { return Desktop.Read(Handle, w => true, false); }
        }

        /// <summary>자식 컨트롤, 만든 순서대로</summary>
        public Window[] Children
        {
            get { return Desktop.Read(Handle, w => w.Children.Select(c => new Window(c.Handle, this)).ToArray(), new Window[0]); }
        }

        /// <summary>최상위 창(숨은 창 포함)을 오래된 것부터 찾는다. className/captions가 null이면 아무 것이나.</summary>
        public static Window[] FindWindow(string className, string[] captions)
        {
            return Desktop.TopLevel(className, captions).Select(h => new Window(h, null)).ToArray();
        }

        /// <summary>
        /// 대화 상자는 취소로 닫고(기다리던 스레드가 풀림, 그 VBA 실행이 끝나거나 다음 대화 상자를 띄우면 돌아온다),
        /// 그 밖의 창은 숨긴다.
        /// </summary>
        public void Close()
        {
            Desktop.Close(Handle);
        }

        public void Hide()
        {
            Desktop.SetVisible(Handle, false);
        }

        /// <summary>이 창이 속한 Access 프로세스를 끝낸다: 모든 창이 없어지고 대화 상자를 기다리던 스레드가 풀린다.</summary>
        public void Kill()
        {
            Desktop.KillProcessOf(Handle);
        }

        /// <summary>단추를 누른다 (확인 = OK, 취소 = Cancel). 그 대화 상자는 닫히고, Close처럼 돌아온다.</summary>
        public void Click()
        {
            Desktop.Click(Handle);
        }
    }
}
