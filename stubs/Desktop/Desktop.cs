// Stand-in for the Win32 desktop (window manager + USER32 dialogs) that Microsoft Access and its
// VBA run on. Every window belongs to one Access "process"; dialogs (#32770) block the thread that
// shows them until a button is pressed, the dialog is closed, or the process is killed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace StandIn
{
    /// <summary>스탠드인 데스크톱의 창 하나 (최상위 창, 대화 상자, 자식 컨트롤)</summary>
    internal sealed class DesktopWindow
    {
        internal IntPtr Handle;
        internal int Process;
        internal string ClassName;
        internal string Caption;
        internal IntPtr Owner;
        internal DesktopWindow Parent;
        internal bool Visible;
        internal readonly List<DesktopWindow> Children = new List<DesktopWindow>();
        /// <summary>대화 상자 상태: 0 열림, 1 확인, 2 취소/닫힘, 3 프로세스 종료</summary>
        internal int State;
        /// <summary>대화 상자가 막고 있는 스레드</summary>
        internal Thread Waiter;
    }

    /// <summary>대화 상자를 기다리던 스레드가 프로세스 종료(Kill)로 풀려났을 때 던져진다. VBA의 On Error로 잡히지 않는다.</summary>
    internal sealed class ProcessKilledException : Exception
    {
        internal ProcessKilledException() : base("Access 프로세스가 종료되었습니다.") { }
    }

    internal static class Desktop
    {
        internal const string DialogClass = "#32770";

        static readonly object Sync = new object();
        static readonly List<DesktopWindow> windows = new List<DesktopWindow>();   // 생성 순서
        static readonly HashSet<int> dead = new HashSet<int>();
        static readonly HashSet<Thread> running = new HashSet<Thread>();   // VBA를 실행 중인 스레드
        static int nextProcess = 0x1000;
        static long nextHandle = 0x10010;

        #region 창 관리
        internal static int NewProcess()
        {
            lock (Sync) return ++nextProcess;
        }

        internal static IntPtr CreateWindow(int process, string className, string caption, IntPtr owner, bool visible)
        {
            lock (Sync) return Create(process, className, caption, owner, null, visible).Handle;
        }

        static DesktopWindow Create(int process, string className, string caption, IntPtr owner, DesktopWindow parent, bool visible)
        {
            DesktopWindow w = new DesktopWindow
            {
                Handle = new IntPtr(nextHandle += 4),
                Process = process,
                ClassName = className,
                Caption = caption ?? "",
                Owner = owner,
                Parent = parent,
                Visible = visible
            };
            if (dead.Contains(process))
                return w;       // 끝난 프로세스의 창은 데스크톱에 올라가지 않는다
            windows.Add(w);
            if (parent != null)
                parent.Children.Add(w);
            return w;
        }

        internal static void SetCaption(IntPtr handle, string caption)
        {
            lock (Sync) { DesktopWindow w = Find(handle); if (w != null) w.Caption = caption ?? ""; }
        }

        internal static void SetVisible(IntPtr handle, bool visible)
        {
            lock (Sync) { DesktopWindow w = Find(handle); if (w != null) w.Visible = visible; }
        }

        internal static bool IsVisible(IntPtr handle)
        {
            return Read(handle, w => w.Visible, false);
        }

        internal static bool IsAlive(int process)
        {
            lock (Sync) return !dead.Contains(process);
        }

        /// <summary>이 스레드의 VBA 실행이 시작됨/끝남 (VbaEngine의 가장 바깥 진입점)</summary>
        internal static void BeginRun()
        {
            lock (Sync) running.Add(Thread.CurrentThread);
        }

        internal static void EndRun()
        {
            lock (Sync) { running.Remove(Thread.CurrentThread); Monitor.PulseAll(Sync); }
        }
        #endregion

        #region WeldeniaCustom.Window이 쓰는 조회/조작
        static DesktopWindow Find(IntPtr handle)
        {
            foreach (DesktopWindow w in windows)
                if (w.Handle == handle)
                    return w;
            return null;
        }

        /// <summary>handle의 창에서 read로 읽은 값, 창이 없으면 missing</summary>
        internal static T Read<T>(IntPtr handle, Func<DesktopWindow, T> read, T missing)
        {
            lock (Sync)
            {
                DesktopWindow w = Find(handle);
                return w == null ? missing : read(w);
            }
        }

        /// <summary>최상위 창(숨은 창 포함)을 오래된 것부터. null은 아무 값이나.</summary>
        internal static IntPtr[] TopLevel(string className, string[] captions)
        {
            lock (Sync)
            {
                return windows.Where(w => w.Parent == null
                        && (className == null || w.ClassName == className)
                        && (captions == null || captions.Contains(w.Caption)))
                    .Select(w => w.Handle).ToArray();
            }
        }

        /// <summary>대화 상자: 취소로 닫음 / 그 밖의 최상위 창: 숨김</summary>
        internal static void Close(IntPtr handle)
        {
            lock (Sync)
            {
                DesktopWindow w = Find(handle);
                if (w == null || w.Parent != null)
                    return;
                if (w.ClassName == DialogClass)
                    EndDialog(w, 2);
                else
                    w.Visible = false;
            }
        }

        /// <summary>대화 상자의 단추를 누름: 취소 단추는 취소, 그 밖의 단추는 확인</summary>
        internal static void Click(IntPtr handle)
        {
            lock (Sync)
            {
                DesktopWindow w = Find(handle);
                if (w == null || w.ClassName != "Button" || w.Parent == null || w.Parent.ClassName != DialogClass)
                    return;
                EndDialog(w.Parent, w.Caption == "취소" ? 2 : 1);
            }
        }

        /// <summary>그 창이 속한 프로세스의 모든 창을 없애고, 그 대화 상자를 기다리는 모든 스레드를 풀어준다.</summary>
        internal static void KillProcessOf(IntPtr handle)
        {
            lock (Sync)
            {
                DesktopWindow w = Find(handle);
                if (w != null)
                    KillProcess(w.Process);
            }
        }

        internal static void KillProcess(int process)
        {
            lock (Sync)
            {
                dead.Add(process);
                foreach (DesktopWindow w in windows.Where(x => x.Process == process).ToList())
                {
                    w.State = 3;
                    windows.Remove(w);
                }
                Monitor.PulseAll(Sync);
            }
        }

        /// <summary>
        /// 대화 상자를 닫고, Access처럼 풀려난 VBA 실행이 끝나거나 다음 대화 상자를 띄울 때까지(5초까지) 기다린다.
        /// </summary>
        static void EndDialog(DesktopWindow dialog, int state)
        {
            dialog.State = state;
            windows.Remove(dialog);
            foreach (DesktopWindow c in dialog.Children)
                windows.Remove(c);
            Monitor.PulseAll(Sync);

            DateTime until = DateTime.Now.AddSeconds(5);
            while (running.Contains(dialog.Waiter) && !windows.Any(w => w.Waiter == dialog.Waiter) && DateTime.Now < until)
                Monitor.Wait(Sync, until - DateTime.Now);
        }
        #endregion

        #region 대화 상자
        /// <summary>
        /// 대화 상자를 띄우고 닫힐 때까지 호출 스레드를 막는다. 확인이면 편집 상자의 글(편집 상자가 없으면 ""),
        /// 취소/닫기면 null. 프로세스가 Kill되면 ProcessKilledException.
        /// </summary>
        internal static string ShowDialog(int process, IntPtr owner, string caption, string prompt, string editText, params string[] buttons)
        {
            lock (Sync)
            {
                if (dead.Contains(process))
                    throw new ProcessKilledException();
                DesktopWindow dialog = Create(process, DialogClass, caption, owner, null, true);
                dialog.Waiter = Thread.CurrentThread;
                Create(process, "Static", prompt, IntPtr.Zero, dialog, true);
                DesktopWindow edit = editText == null ? null : Create(process, "Edit", editText, IntPtr.Zero, dialog, true);
                foreach (string b in buttons)
                    Create(process, "Button", b, IntPtr.Zero, dialog, true);
                Monitor.PulseAll(Sync);     // 앞의 대화 상자를 닫고 기다리는 쪽에 알린다

                while (dialog.State == 0)
                    Monitor.Wait(Sync);

                if (dialog.State == 3)
                    throw new ProcessKilledException();
                if (dialog.State == 2)
                    return null;
                return edit == null ? "" : edit.Caption;
            }
        }
        #endregion
    }
}
