namespace AccessCM2007.CheckObject {
    using System;

    /// <summary>
    /// 채점 작업 중 문제가 생겼을 때 채점 오류 내용을 보고하기 위한 예외 객체
    /// </summary>
    public class CheckException : Exception {

        /// <summary>
        /// 지정한 메시지를 출력하도록 한다.
        /// </summary>
        /// <param name="msg">채점의 오류 내용을 설명하는 메시지</param>
        public CheckException(string msg)
            : base(msg) {
        }
    }
}
