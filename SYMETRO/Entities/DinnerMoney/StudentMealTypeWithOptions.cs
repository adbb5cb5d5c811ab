/*
 * Pairs a student meal type with up to two meal options, one per course, and renders the pair as
 * codes, descriptions or both for a grid. GetForDate builds every choice for a date from the
 * cache. A non-school meal type appears once. A school meal type appears once with no options,
 * then once per course-1 option, or once per pair of course-1 and course-2 options, depending on
 * how many courses the day has. Count is a settable tally that starts at zero.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney
{
	public class StudentMealTypeWithOptions
	{
        private const string CODES_SEPARATOR = ":";
        private const string DESCRIPTIONS_SEPARATOR = " : ";
        private const string VEGETARIAN_SUFFIX = " [V]";
		
        private readonly StudentMealType mealType;
        private readonly MealOption mealOption1;
        private readonly MealOption mealOption2;
        private readonly bool isSchoolMeal;
        private readonly int courses;

		private int count;

		public StudentMealTypeWithOptions(StudentMealType mealType, MealOption mealOption1, MealOption mealOption2)
            : this(mealType, mealOption1, mealOption2, false, 0)
		{
        }
        public StudentMealTypeWithOptions(StudentMealType mealType, MealOption mealOption1, MealOption mealOption2, bool isSchoolMeal, int courses)
        {
            this.mealType = mealType;
            this.mealOption1 = mealOption1;
            this.mealOption2 = mealOption2;
            this.isSchoolMeal = isSchoolMeal;
            this.courses = courses;

            this.count = 0;
        }

        #region Properties

        public StudentMealType MealType
		{
			get { return mealType; }
		}

        public MealOption MealOption1
        {
            get { return mealOption1; }
        }

        public MealOption MealOption2
        {
            get { return mealOption2; }
        }

        public bool IsSchoolMeal
        {
            get { return isSchoolMeal; }
        }

        public int Courses
        {
            get { return courses; }
        }
        
        public int Count
		{
			get { return count; }
			set { count = value; }
		}

        #endregion

        public string GetGridText(FormatType formatType)
        {
            // With no meal type, every format returns an empty string.
            if (mealType == null)
            {
                return String.Empty;
            }

            StringBuilder sbCodes = new StringBuilder();
            StringBuilder sbDescriptions = new StringBuilder();
            
            sbCodes.Append(mealType.Code);
            sbDescriptions.Append(mealType.Description);

            // Option slots appear only for school meals with at least one course. A missing option
            // shows as "?" in the codes.
            if (isSchoolMeal && courses >= 1)
            {
                if (mealOption1 != null)
                {
                    sbCodes.Append(CODES_SEPARATOR + mealOption1.Code);
                    sbDescriptions.Append(DESCRIPTIONS_SEPARATOR + mealOption1.Description);
                    if (mealOption1.Vegetarian)
                    {
                        sbDescriptions.Append(VEGETARIAN_SUFFIX);
                    }
                }
                else
                {
                    sbCodes.Append(CODES_SEPARATOR + "?");
                    // Only a missing course-1 option adds description text; a missing course-2
                    // option shows only in the codes.
                    sbDescriptions.Append(" : No choice expressed");
                }
                
                if (courses >= 2)
                {
                    if (mealOption2 != null)
                    {
                        sbCodes.Append(CODES_SEPARATOR + mealOption2.Code);
                        sbDescriptions.Append(DESCRIPTIONS_SEPARATOR + mealOption2.Description);
                        if (mealOption2.Vegetarian)
                        {
                            sbDescriptions.Append(VEGETARIAN_SUFFIX);
                        }
                    }
                    else
                    {
                        sbCodes.Append(CODES_SEPARATOR + "?");
                    }
                }
            }

            
            // Example: code SM, description School Meal, two courses, a vegetarian course-1 option
            // P Pasta and no course-2 option. This gives codes SM:P:?, descriptions School Meal :
            // Pasta [V], and the combined form SM:P:? - School Meal : Pasta [V].
            if (formatType == FormatType.CodesOnly)
            {
                return sbCodes.ToString();
            }
            else if (formatType == FormatType.DescriptionsOnly)
            {
                return sbDescriptions.ToString();
            }
            else
            {
                // Any format other than CodesOnly and DescriptionsOnly returns the codes, a dash,
                // then the descriptions.
                return sbCodes.ToString() + " - " + sbDescriptions.ToString();
            }
        }

        public static IList<StudentMealTypeWithOptions> GetForDate(DateTime mealDate)
        {
		    IList<MealOption> mealOptions = Cache.MealOptions.GetForDate(mealDate);

            // Options are split by course and turned into lists once, so the loops below do not
            // re-run the filters.
            IEnumerable<MealOption> course1 = mealOptions.Where(x => x.Course == 1).ToList();
            IEnumerable<MealOption> course2 = mealOptions.Where(x => x.Course == 2).ToList();
            int mealCourses = Cache.GetMealCoursesCountForOptions(course1, course2);
            IList<StudentMealTypeWithOptions> studentMealTypeWithOptionsList = new List<StudentMealTypeWithOptions>();
            StudentMealTypeWithOptions item;
            
            foreach (StudentMealType studentMealType in Cache.StudentMealTypes)
            {
                // if it is a school meal type...
                if (Cache.IsSchoolMealType(studentMealType, mealDate))
                {
                    // add when there is no meal option selected
                    if (mealCourses == 0)
                    {
                        // With no courses, the meal type gets a single entry with no options.
                        item = new StudentMealTypeWithOptions(studentMealType, null, null, true, 0);
                        studentMealTypeWithOptionsList.Add(item);
                    }
                    // add when there is one meal option choice per course
                    else if (mealCourses == 1)
                    {
                        // With one course, a no-choice entry comes first, shown with a "?" code,
                        // followed by one entry per course-1 option.
                        item = new StudentMealTypeWithOptions(studentMealType, null, null, true, 1);
                        studentMealTypeWithOptionsList.Add(item);

                        foreach (MealOption mealOption in course1)
                        {
                            item = new StudentMealTypeWithOptions(studentMealType, mealOption, null, true, 1);
                            studentMealTypeWithOptionsList.Add(item);
                        }
                    }
                    // add when there is two meal options choice per course
                    else
                    {
                        // Any course count other than 0 or 1 lands here. The list gets a no-choice
                        // entry plus every course-1 option paired with every course-2 option, so 3
                        // and 2 options give 1 + 3 × 2 = 7 entries.
                        item = new StudentMealTypeWithOptions(studentMealType, null, null, true, 2);
                        studentMealTypeWithOptionsList.Add(item);

                        foreach (MealOption mealOption1 in course1)
                        {
                            foreach (MealOption mealOption2 in course2)
                            {
                                item = new StudentMealTypeWithOptions(studentMealType, mealOption1, mealOption2, true, 2);
                                studentMealTypeWithOptionsList.Add(item);
                            }
                        }
                    }
                }
                else
                {
                    // A non-school meal type gets one entry with isSchoolMeal false, which
                    // GetGridText renders as the meal type alone.
                    item = new StudentMealTypeWithOptions(studentMealType, null, null, false, 0);
			        studentMealTypeWithOptionsList.Add(item);
                }
            }
            return studentMealTypeWithOptionsList;
        }

    }
}
