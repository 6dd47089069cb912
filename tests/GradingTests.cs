/*
 * Exercises the grader end to end: each test builds check data with Kit's Data, Item and Cond,
 * lets TempSet write a temporary answer set, saves a copy of the sample answer database with a
 * small edit applied, grades it through AccessCM, and checks the returned CheckResultItem tree
 * with Find, Passed and Failed. The tests cover how scores roll up through nested items, progress
 * reporting, and the field, validation-rule, relation and query conditions. Expected descriptions
 * are compared exactly, so any change to the grader's wording breaks these tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Check;
using Xunit;
using static AccessCMTests.Kit;

namespace AccessCMTests
{
    /// <summary>
    /// 결과 트리의 규칙, 진행 상황, 그리고 테이블·쿼리·관계 조건
    /// </summary>
    public class GradingTests
    {
        /// <summary>
        /// Condition that compares only the caption of 고객.나이, so it fails whenever RenameAge has
        /// been applied to the submission.
        /// </summary>
        static XElement AgeCaption()
        {
            return Cond("IsEqualField", "고객", "나이", Flags("IsEqualField", "캡션"));
        }

        /// <summary>
        /// Paired with AgeCaption; every item carrying that condition then fails with the
        /// caption-mismatch message shown in the assertions below.
        /// </summary>
        static void RenameAge(XDocument db)
        {
            db.Named("Field", "나이").SetAttributeValue("Caption", "연령");
        }

        /// <summary>
        /// Worked total: 가 passes its own condition, so its children are graded: 가1 scores 3 and 가2
        /// scores 0, giving 가 = 3. 나 fails, so it scores 0 and has no children. That makes 상위 = 3.
        /// The grand total is 3 + 0 (수동) + 2 (출석) + 0 (오류) = 5.
        /// </summary>
        [Fact]
        public void ResultTree_ScoresNestedItemsAndSkipsChildrenOfAFailedParent()
        {
            // Items with no condition and a positive score, like 출석, are awarded their score
            // outright. 오류 names a query that the answer database lacks, so it reaches the
            // grader's error path.
            XElement data = Data("결과 트리",
                Item("상위", 0,
                    Item("가", 9, Cond("IsEqualQuery", "성인고객"),
                        Item("가1", 3, Cond("IsEqualQuery", "주문합계")),
                        Item("가2", 2, AgeCaption())),
                    Item("나", 4, AgeCaption(),
                        Item("나1", 5, Cond("IsEqualQuery", "성인고객")))),
                Item("수동", 0, new XAttribute("Description", "감독관이 확인합니다.")),
                Item("출석", 2),
                Item("오류", 3, Cond("IsEqualQuery", "없는쿼리")));

            using (TempSet set = new TempSet(data))
            {
                CheckResultItem result = set.Grade(RenameAge);

                CheckResultItem top = result.Find("상위");
                // The children keep the order in which they were declared in the check data.
                Assert.Equal(new[] { "가", "나" }, top.Children.Select(c => c.Name));
                Assert.False(top.IsCorrect);
                // A parent whose own score is 0 still reports the sum of its graded children, and
                // it is not correct because one descendant failed.
                Assert.Equal(3, top.Score);

                CheckResultItem ga = result.Find("가");
                Assert.Equal(3, ga.Score);                       // 자식 점수의 합 (자기 점수 9가 아니다)
                Assert.False(ga.IsCorrect);
                result.Passed("가1", 3);
                result.Failed("가2", "캡션 속성의 값('연령')이 정답('나이')과 다릅니다.");

                CheckResultItem na = result.Find("나");            // 자기 조건이 틀리면 자식은 채점하지 않는다
                Assert.False(na.HasChild);
                result.Failed("나", "캡션 속성의 값('연령')이 정답('나이')과 다릅니다.");

                CheckResultItem manual = result.Find("수동");      // 조건 없는 0점 항목은 경고
                Assert.True(manual.IsWarning);
                Assert.Equal(0, manual.Score);
                Assert.Equal("감독관이 확인합니다.", manual.Description);
                result.Passed("출석", 2);

                CheckResultItem error = result.Find("오류");       // 정답 파일 쪽 문제는 설명과 함께 0점
                Assert.False(error.IsCorrect);
                Assert.Equal(0, error.Score);
                Assert.StartsWith("채점 중 오류 발생: 없는쿼리 쿼리가 정답 파일에 없습니다.", error.Description);
                // A failed item is neither a warning nor an error, and a manual item is only a
                // warning. These flags mark separate outcomes from plain correctness.
                Assert.False(ga.IsWarning || ga.IsError || manual.IsError);

                Assert.Equal(5, result.Score);
                Assert.False(result.IsCorrect);
            }
        }

        /// <summary>
        /// The handler receives the progress object, a fraction from 0 to 1, an optional message
        /// and a depth. The test records only messages and the fractions of real progress steps.
        /// </summary>
        [Fact]
        public void Progress_HandlerHearsEachStepUpToDone()
        {
            var messages = new List<string>();
            var percents = new List<double>();
            using (TempSet set = new TempSet(Data("진행", Item("쿼리", 1, Cond("IsEqualQuery", "성인고객")))))
                set.Grade(set.Submit(), (progress, percent, message, depth) =>
                {
                    if (message != null)
                        messages.Add(message);
                    if (progress != null)                   // progress == null: 찾은 정답 세트의 이름만 알린다
                        percents.Add(percent);
                });

            // "테스트" is TempSet's default set name, so the grader announces the matched answer set
            // after the start message and before any item is graded.
            Assert.Equal("채점을 시작합니다.", messages.First());
            int name = messages.IndexOf("테스트");
            int item = messages.IndexOf("쿼리 항목을 채점 중입니다.");
            Assert.True(name > 0 && item > name, string.Join(" | ", messages));
            Assert.Equal("채점이 완료됐습니다.", messages.Last());
            // The final fraction must be 1.0 to six decimal places, and the loop below requires
            // the fractions never to decrease.
            Assert.Equal(1.0, percents.Last(), 6);
            for (int i = 1; i < percents.Count; i++)
                Assert.True(percents[i] >= percents[i - 1], "진행률이 줄었다: " + string.Join(" ", percents));
        }

        /// <summary>
        /// Flags switches on only the listed properties, so each item checks just those. 이름 passes
        /// because the edit leaves that field unchanged.
        /// </summary>
        [Fact]
        public void IsEqualField_ComparesTheCheckedProperties()
        {
            // The rule slot of the flags acts as an accepted alternative. The submitted ">=1"
            // passes 규칙 허용 even though the answer's rule is ">0", while 규칙 불허 offers a different
            // rule and so falls back to the comparison against ">0".
            XElement data = Data("필드",
                Item("이름", 1, Cond("IsEqualField", "고객", "이름", Flags("IsEqualField", "데이터 형식", "크기", "필수 여부"))),
                Item("나이 캡션", 1, Cond("IsEqualField", "고객", "나이", Flags("IsEqualField", "캡션"))),
                Item("상품명 순서", 1, Cond("IsEqualField", "상품", "상품명", Flags("IsEqualField", "필드 순서"))),
                Item("규칙 허용", 1, Cond("IsEqualField", "고객", "나이", Flags("IsEqualField", new string[0], ">=1"))),
                Item("규칙 불허", 1, Cond("IsEqualField", "고객", "나이", Flags("IsEqualField", new string[0], "Between 1 And 150"))));

            using (TempSet set = new TempSet(data))
            {
                CheckResultItem result = set.Grade(db =>
                {
                    XElement age = db.Named("Field", "나이");
                    age.SetAttributeValue("Caption", "연령");
                    age.SetAttributeValue("ValidationRule", ">=1");
                    XElement goods = db.Named("Table", "상품");          // 상품명을 첫 필드로
                    XElement name = goods.Named("Field", "상품명");
                    name.Remove();
                    goods.AddFirst(name);
                    // Each row's last value is moved to the front as well, so row data stays lined
                    // up with the reordered fields. This presumes 상품명 is the table's last field.
                    foreach (XElement row in goods.Elements("Row"))
                    {
                        XElement last = row.Elements("Value").Last();
                        last.Remove();
                        row.AddFirst(last);
                    }
                });

                result.Passed("이름", 1);
                result.Failed("나이 캡션", "캡션 속성의 값('연령')이 정답('나이')과 다릅니다.");
                result.Failed("상품명 순서", "필드의 위치('1')가 정답('2')과 다릅니다.");
                result.Passed("규칙 허용", 1);
                result.Failed("규칙 불허", "유효성 검사 규칙 속성의 값('>=1')이 정답('>0')과 다릅니다.");
            }
        }

        [Fact]
        public void CanWorkValidationRule_TriesTheRuleWithARealUpdate()
        {
            // 넷째 인자 "성공": 규칙이 값을 막아야 맞다, 그 밖: 값이 들어가야 맞다
            XElement data = Data("유효성 검사",
                Item("막음", 1, Cond("CanWorkValidationRule", "고객", "나이", "-5", "성공")),
                Item("받음", 1, Cond("CanWorkValidationRule", "고객", "나이", "30", "실패")),    // 첫 행의 빈 나이를 되돌린다
                Item("규칙 없음", 1, Cond("CanWorkValidationRule", "주문", "금액", "-1", "실패")),
                Item("규칙 틀림", 1, Cond("CanWorkValidationRule", "고객", "등급", "C", "성공")),
                Item("테이블 없음", 1, Cond("CanWorkValidationRule", "상품", "상품명", "x", "성공")));

            using (TempSet set = new TempSet(data))
            {
                CheckResultItem result = set.Grade(db =>
                {
                    // Dropping the attribute entirely, rather than blanking it, produces the
                    // not-written message for 규칙 없음.
                    db.Named("Field", "금액").Attribute("ValidationRule").Remove();
                    db.Named("Field", "등급").SetAttributeValue("ValidationRule", "Is Not Null");
                    // Replaces the third value of the first 고객 row with an empty Value, which
                    // gives the 받음 trial a blank age to write into.
                    db.Named("Table", "고객").Element("Row").Elements("Value").ElementAt(2).ReplaceWith(new XElement("Value"));
                    // The relation that references 상품 is removed together with the table, so the
                    // submission contains no relation to a missing table.
                    db.Named("Relation", "상품주문").Remove();
                    db.Named("Table", "상품").Remove();
                });

                result.Passed("막음", 1);
                result.Passed("받음", 1);
                result.Failed("규칙 없음", "유효성 검사 규칙을 작성하지 않았습니다.");
                result.Failed("규칙 틀림", "유효성 검사 규칙이 잘못됐습니다.\r\n사용자: Is Not Null\r\n정답: In (\"A\",\"B\")");
                result.Failed("테이블 없음", "'상품' 테이블 정의가 없습니다.");      // 채점 정보의 오류가 아니라 오답
            }
        }

        [Fact]
        public void IsEqualRelation_ComparesTheRelationAndItsOptions()
        {
            // Arguments are child table, parent table, field and three option flags. With only the
            // first flag set, the edited 고객주문 relation still matches, while asking for all three
            // reports the cascade-delete difference.
            XElement data = Data("관계",
                Item("무결성", 1, Cond("IsEqualRelation", "주문", "고객", "고객ID", "True", "False", "False")),
                Item("모든 옵션", 1, Cond("IsEqualRelation", "주문", "고객", "고객ID", "True", "True", "True")),
                Item("상품", 1, Cond("IsEqualRelation", "주문", "상품", "상품ID", "True", "True", "True")));

            using (TempSet set = new TempSet(data))
            {
                CheckResultItem result = set.Grade(db =>
                {
                    // Changes only the relation's option bits; its tables and field stay the same,
                    // so the relation is still found.
                    db.Named("Relation", "고객주문").SetAttributeValue("Attributes", 256 | 4096);
                    db.Named("Relation", "상품주문").Remove();
                });

                result.Passed("무결성", 1);
                result.Failed("모든 옵션", "정답과 달리 <주문> 테이블의 '고객ID' 필드의 <고객> 테이블에 대해 관련 레코드 모두 삭제를 설정했습니다.");
                result.Failed("상품", "<주문> 테이블의 '상품ID' 필드가 <상품> 테이블을 참조하는 관계가 없습니다.");
            }
        }

        [Fact]
        public void IsEqualQuery_MarksTheTokenThatDiffers()
        {
            XElement data = Data("쿼리",
                Item("성인고객", 1, Cond("IsEqualQuery", "성인고객")),
                Item("주문합계", 1, Cond("IsEqualQuery", "주문합계")));

            using (TempSet set = new TempSet(data))
            {
                // Only Sum is swapped for Count. The message below shows both queries split into
                // space-separated tokens, with only the differing token wrapped in span tags.
                CheckResultItem result = set.Grade(db => db.Named("Query", "주문합계")
                    .SetAttributeValue("SQL", "SELECT 고객ID, Count(금액) AS 합계 FROM 주문 GROUP BY 고객ID;"));

                result.Passed("성인고객", 1);
                result.Failed("주문합계", "주문합계 쿼리('SELECT 고객ID , <span>Count</span> ( 금액 ) AS 합계 FROM 주문 GROUP BY 고객ID; ')"
                    + "가 정답('SELECT 고객ID , Sum ( 금액 ) AS 합계 FROM 주문 GROUP BY 고객ID; ')과 다릅니다.");
            }
        }
    }
}
