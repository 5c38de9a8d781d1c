/*
 * Decides whether a visit's stored question answers are complete. IsQuestionComplete judges one
 * row by its question type. The other two methods load rows from the shared Constants.db
 * connection, filtered by visit and task (and optionally category), and pass only if every row
 * passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyteNo;
using SyteNo.Classfiles.SQLite;

namespace Shared
{
        public static class Questions
        {

        public static bool IsQuestionComplete(DBVisitQuestionTask q)
        {
            // Optional questions count as complete whatever their answer fields hold.
            if (!q.isMandatory)
            {
                return true;
            }

            if (q.questionType == QuestionType.Date && !q.simpleDate.HasValue)
            {
                return false;
            }
            if (q.questionType == QuestionType.Decimal && !q.floatAnswer.HasValue)
            {
                return false;
            }
            if (q.questionType == QuestionType.Text && string.IsNullOrEmpty(q.textanswer))
            {
                return false;
            }
            if (q.questionType == QuestionType.Integer && !q.intAnswer.HasValue)
            {
                return false;
            }
            if (q.questionType == QuestionType.YesNo && !q.yesnoAnswer.HasValue)
            {
                return false;
            }
            // A time span needs both start and end strings; either one null or empty fails.
            if (q.questionType == QuestionType.TimeSpan && (string.IsNullOrEmpty(q.endDate) || string.IsNullOrEmpty(q.startDate)))
            {
                return false;
            }
            if (q.questionType == QuestionType.List)
            {
                if (string.IsNullOrEmpty(q.listanswer))
                {
                    return false;
                }
                // A list answer containing "-----" anywhere is treated as unanswered.
                if (q.listanswer.Contains("-----"))
                {
                    return false;
                }
            }

            // Mandatory questions of any type not checked above pass here.
            return true;

        }

       
        public static bool IsQuestionTaskComplete(string dbVisitId, string taskId)
        {
            // The values fill the ? placeholders in order.
            var list = Constants.db.Query<DBVisitQuestionTask>("select * from DBVisitQuestionTask WHERE dbVisitId=? and taskId=?", new object[] { dbVisitId, taskId }).ToList();
            // TrueForAll returns true on an empty list, so a task with no stored rows counts as
            // complete.
            return list.TrueForAll(x => IsQuestionComplete(x)

            );
        }

        public static bool IsQuestionCategoryComplete(string dbVisitId, string taskId, string categoryId)
        {
            // Same as the task check, narrowed to one category; no matching rows also means
            // complete.
            var list = Constants.db.Query<DBVisitQuestionTask>("select * from DBVisitQuestionTask WHERE dbVisitId=? and taskId=? and categoryId=?", new object[] { dbVisitId, taskId, categoryId }).ToList();
            return list.TrueForAll(x => IsQuestionComplete(x)

            );
        }
    }
}
