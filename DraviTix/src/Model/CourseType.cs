/*
 * Lists the four course options as shared instances with display labels, and maps each ECourseType
 * value to its instance by fixed position in the list.
 */
using System.Collections.Generic;

namespace DraviTix.Model
{
    public class CourseType
    {
        /// <summary>
        /// GetCourseType indexes this list by position, so entry order must stay One, Multi, Two,
        /// Urgent.
        /// </summary>
        private static readonly List<CourseType> courseList = new List<CourseType>
        {
            new CourseType() { ID = ECourseType.One,    Display = "편도"},
            new CourseType() { ID = ECourseType.Multi,  Display = "경유" },
            new CourseType() { ID = ECourseType.Two,    Display = "왕복" },
            new CourseType() { ID = ECourseType.Urgent, Display = "긴급" }
        };

        #region Property

        public ECourseType ID { get; set; }
        public string Display { get; set; }

        #endregion Property

        #region Method

        /// <summary>
        /// 선택된 CourseType 반환
        /// </summary>
        /// <param name="course">CourseType.ECourseType</param>
        /// <returns></returns>
        public static CourseType GetCourseType(ECourseType course)
        {
            switch (course)
            {
                case ECourseType.One:
                    return courseList[0];

                case ECourseType.Multi:
                    return courseList[1];

                case ECourseType.Two:
                    return courseList[2];

                case ECourseType.Urgent:
                    return courseList[3];
            }

            // Reached only for values no case handles, such as an undefined cast integer; callers
            // get null rather than an exception.
            return null;
        }

        /// <summary>
        /// Returns the shared static list, not a copy.
        /// </summary>
        public static List<CourseType> GetList() => courseList;

        #endregion Method
    }
}
