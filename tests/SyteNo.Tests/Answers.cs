using System;
using System.Linq;

namespace SyteNo.Tests
{
    /// <summary>
    /// answers every question of a visit in the database, as the questions screen saves them
    /// </summary>
    public static class Answers
    {
        public static void AnswerAll(int dbVisitId)
        {
            // The question rows keep the visit id as text, so the int is turned into a string
            // before it is compared.
            string id = dbVisitId.ToString();
            foreach (var q in Constants.db.Table<DBVisitQuestionTask>().Where(x => x.dbVisitId == id).ToList())
            {
                // Every answer field is filled whatever the question's type, so each question
                // counts as answered; 12 lies inside the 0 to 50 range.
                q.yesnoAnswer = true;
                q.intAnswer = 12;
                q.floatAnswer = 3.5f;
                q.textanswer = "gut";
                q.simpleDate = new DateTime(2026, 12, 24);
                q.startDate = "8:00";
                q.endDate = "9:30";
                q.listanswer = "mittel";
                Constants.db.Update(q);
            }
        }
    }
}
