using System;
using Microsoft.Office.Interop.Access;

namespace AccessCM2007.CheckObject
{
    /// <summary>
    /// 이벤트 함수의 정보를 정의하는 클래스
    /// </summary>
    static class EventFunction
    {
        /// <summary>
        /// 입력된 함수 이름으로부터 IEventFunction 인터페이스의 구현 객체를 검색하여 호출한다.
        /// </summary>
        /// <param name="app">채점을 위해 연 Access 인스턴스</param>
        /// <param name="function">함수 서명. 함수 이름 뒤에 "("가 올 수 있음</param>
        /// <param name="args">함수에 전달할 인자를 쉼표로 구분한 string</param>
        /// <param name="message">함수 실행에 실패했을 때 지정할 오류 메시지</param>
        public static bool Check(Microsoft.Office.Interop.Access.Application app, string function, string args, out string message)
        {
            // Only the text before the first "(" is used as the name, for example "폼 열기(x)"
            // becomes "폼 열기".
            string[] tokens = function.Split(new char[] { '(' });
            string find = FindFunction(tokens[0]);
            if (string.IsNullOrEmpty(find))
                throw new ArgumentException("지정한 검사 기능을 찾을 수 없습니다.");

            // The check class is created by name on every call.
            IEventFunction chk = FindEventFunction(find);
            // Arguments are split on commas with no trimming, so "a, b" passes " b" with its
            // leading space.
            return chk.Check(app, out message, args.Split(new char[] { ',' }));
        }

        /// <summary>
        /// 함수 이름을 Names에서 찾아 해당하는 클래스의 이름을 반환하는 함수
        /// </summary>
        /// <param name="name">찾고자 하는 함수 이름</param>
        /// <returns>함수에 해당하는 클래스의 이름. 단, 존재하지 않을 경우 null</returns>
        private static string FindFunction(string name)
        {
            // Names, Functions and Messages are index-aligned, and the first exact match wins.
            for (int i = 0; i < Names.Length; i++)
                if (Names[i] == name)
                    return Functions[i];
            return null;
        }

        /// <summary>
        /// 클래스 이름에 해당하는 IEventFunction의 구현 객체를 생성하여 반환하는 함수
        /// </summary>
        /// <param name="function">클래스의 이름</param>
        /// <returns>생성한 IEventFunction 객체. 생성에 실패하면 null</returns>
        private static IEventFunction FindEventFunction(string function)
        {
            try
            {
                // Without an assembly name, Type.GetType searches only this assembly and mscorlib.
                // The class must live in the EventFunctions namespace and have a public
                // parameterless constructor, or null is returned.
                return Activator.CreateInstance(Type.GetType(
                    "AccessCM2007.CheckObject.EventFunctions." + function)) as IEventFunction;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 시나리오 작성 단계에서 선택에 이용되는 함수의 이름. 추가하거나 변경할 시 Functions도 함께 수정하기 바랍니다.
        /// </summary>
        public static string[] Names = new string[]{ 
            "폼 열기",
            "폼 닫기",
            "보고서 열기",
            "보고서 닫기" };

        /// <summary>
        /// Names 변수에 대한 클래스 이름. 테이블로 보았을 때 Functions[i]가 Names[i]에 대한 클래스 이름.
        /// </summary>
        public static string[] Functions = new string[]{ 
            "DidFormOpen",
            "DidFormClose",
            "DidReportOpen",
            "DidReportClose" };

        /// <summary>
        /// 해당 클래스 이름(Functions)에 대한 실패 시 메시지를 담은 string[]
        /// </summary>
        public static string[] Messages = new string[]{ 
            "{0} 폼이 열리지 않았습니다.",
            "{0} 폼이 닫히지 않았습니다.",
            "{0} 보고서가 열리지 않았습니다.",
            "{0} 보고서가 닫히지 않았습니다." };
    }
}
