/*
 * Finds dialog windows of class "#32770" and wraps them so a caller can read and answer them. A
 * dialog with an "Edit" child counts as an input box, and any other dialog counts as a message
 * box. Every finder goes through FindDialogs, which keeps only windows that still exist. The
 * array-returning finders pass through OrNull, so finding nothing gives null and never an empty
 * array. The wrappers keep only the Window and read its child controls again on every property
 * access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldeniaCustom;

namespace Check
{
    /// <summary>
    /// Access가 띄운 메시지 상자와 입력 상자를 찾습니다. 대화 상자는 "#32770" 클래스의 창이며,
    /// "Edit" 자식이 있으면 입력 상자, 없으면 메시지 상자입니다. 메시지 상자로는 입력 상자까지 모든 대화 상자를
    /// 찾습니다 (입력 상자를 닫으면 취소됩니다). 찾은 것이 없으면 null을 돌려줍니다.
    /// </summary>
    public static class CMEXT
    {
        private const string DialogClassName = "#32770";

        /// <summary>모든 메시지 상자입니다. (입력 상자 포함, 오래된 것부터)</summary>
        public static IMessageBox[] FindMessageBoxes()
        {
            // Passing null skips the Edit test, so input boxes are also returned here as message
            // boxes.
            return OrNull(FindDialogs(null).Select(w => (IMessageBox)new MessageBoxWindow(w)));
        }

        /// <summary>제목이 ownerCaption인 창이 소유한 메시지 상자들입니다.</summary>
        public static IMessageBox[] FindMessageBoxesByCaption(string ownerCaption)
        {
            Window[] owners = Window.FindWindow(null, new string[] { ownerCaption });
            if (owners == null || owners.Length == 0)
                return null;

            // Every window with that caption counts as an owner, so the result includes dialogs
            // owned by any of them.
            HashSet<IntPtr> handles = new HashSet<IntPtr>(owners.Select(w => w.Handle));
            return OrNull(FindDialogs(null).Where(w => handles.Contains(w.Owner)).Select(w => (IMessageBox)new MessageBoxWindow(w)));
        }

        /// <summary>owner 창이 소유한 첫 입력 상자입니다. owner가 IntPtr.Zero이면 아무 입력 상자나 찾습니다.</summary>
        public static IInputBox FindInputBox(IntPtr owner)
        {
            // IntPtr.Zero matches any owner. Otherwise the first input box whose owner handle
            // equals owner wins, in the order FindWindow returned them.
            Window found = FindDialogs(true).FirstOrDefault(w => owner == IntPtr.Zero || w.Owner == owner);
            return found == null ? null : new InputBoxWindow(found);
        }

        /// <summary>모든 입력 상자입니다. (오래된 것부터)</summary>
        public static IInputBox[] FindInputBoxes()
        {
            return OrNull(FindDialogs(true).Select(w => (IInputBox)new InputBoxWindow(w)));
        }

        /// <summary>isInputBox가 null이면 모든 대화 상자입니다.</summary>
        private static IEnumerable<Window> FindDialogs(bool? isInputBox)
        {
            Window[] dialogs = Window.FindWindow(DialogClassName, null);
            if (dialogs == null)
                return Enumerable.Empty<Window>();

            // With isInputBox null, every existing dialog passes. Otherwise a dialog passes only
            // when having an Edit child equals the flag. ToArray runs the child lookups once here
            // instead of on every enumeration.
            return dialogs.Where(w => w.Exists && (isInputBox == null || (FindChild(w, "Edit") != null) == isInputBox)).ToArray();
        }

        private static T[] OrNull<T>(IEnumerable<T> items)
        {
            T[] array = items.ToArray();
            return array.Length == 0 ? null : array;
        }

        private static Window FindChild(Window window, string className)
        {
            Window[] children = window.Children;
            // A window without children gives null, so it is treated as lacking the child.
            return children == null ? null : children.FirstOrDefault(c => c.ClassName == className);
        }

        private static string ChildText(Window window, string className)
        {
            Window child = FindChild(window, className);
            // A missing child reads as an empty string, so Message and Value never come back null
            // through this path.
            return child == null ? string.Empty : child.Text;
        }

        private static void ClickButton(Window window, string caption)
        {
            Window[] children = window.Children;
            Window button = children == null ? null
                : children.FirstOrDefault(c => c.ClassName == "Button" && (c.Caption ?? string.Empty).Replace("&", "") == caption);
            if (button == null)
                throw new InvalidOperationException(string.Format("'{0}' 단추를 찾을 수 없습니다.", caption));
            button.Click();
        }

        private sealed class MessageBoxWindow : IMessageBox
        {
            private readonly Window m_window;

            public MessageBoxWindow(Window window)
            {
                m_window = window;
            }

            public string Message { get { return ChildText(m_window, "Static"); } }

            public void Close()
            {
                m_window.Close();
            }
        }

        private sealed class InputBoxWindow : IInputBox
        {
            private readonly Window m_window;

            public InputBoxWindow(Window window)
            {
                m_window = window;
            }

            public string Caption { get { return m_window.Caption; } }
            public string Message { get { return ChildText(m_window, "Static"); } }

            public string Value
            {
                get { return ChildText(m_window, "Edit"); }
                // The Edit child that made this dialog an input box is expected to still be there,
                // because FindChild gives null otherwise.
                set { FindChild(m_window, "Edit").Text = value; }
            }

            public void OK()
            {
                ClickButton(m_window, "확인");
            }

            public void Cancel()
            {
                ClickButton(m_window, "취소");
            }

            public void Close()
            {
                m_window.Close();
            }
        }
    }
}
