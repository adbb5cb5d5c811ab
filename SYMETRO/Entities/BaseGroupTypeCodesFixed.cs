using System;
using System.Collections;

namespace SYMETRO.Entities
{
	/// <summary>
	/// ///Note that this cannot be edited to match the database.  
	/// the Enum must be kept in line with this list to guarantee 
	/// the correct types are being referred to.  For this reason 
	/// this class is not declared as abstract and this Constructor
	/// must be used to create the sigelton BaseGroupTypes.
	/// </summary>
	public class BaseGroupTypeCodesFixed : ArrayList
	{
		/// <summary>
		/// A single shared instance is built once per process.
		/// </summary>
		private static BaseGroupTypeCodesFixed baseGroupTypeCodes = new BaseGroupTypeCodesFixed();

		/// <summary>
		/// Each entry's position must equal the matching BaseGroupTypeEnum value. Add new codes
		/// only at the end, because inserting one shifts every later index and mismatches the enum.
		/// </summary>
		private BaseGroupTypeCodesFixed()
		{
			Add("Unknown");			//0
			Add("Academic");		//1
			Add("Class");			//2
			Add("Course");			//3
			Add("NCYear");			//4
			Add("ExamSeason");		//5
			Add("Assessment");		//6
			Add("Home");			//7
			Add("Ethnic");			//8
			Add("Ethnic Cat");      //9
			Add("Lang Cat");		//10
			Add("Language");		//11
			Add("Recoup");			//12
			Add("Relig Cat");		//13
			Add("Religion");		//14
			Add("Internal");		//15
			Add("System");			//16
			Add("Pastoral");		//17
			Add("Attend");			//18
			Add("Boarder");			//19
			Add("House");			//20
			Add("Intake");			//21
			Add("RegGrp");			//22
			Add("Miscell");			//23
			Add("YearGp");			//24
			Add("LessonMntr");		//25
			Add("Personal");		//26
			Add("Diet");			//27
			Add("Meal");			//28
			Add("Route");			//29
			Add("SpNeed");			//30
			Add("Travel");			//31
			Add("Staff Rltd");		//32
			Add("Staff");			//33
			Add("User Def");		//34
			Add("User");			//35
			Add("Ethnic Src");		//36
			Add("DRAVITEC");			//37
			Add("DFESEAL");			//38
			Add("DRAVITECTongue");		//39
			Add("CareAuth");		//40
			Add("Tier");			//41
			Add("SENStatus");		//42
			Add("SENStaCat");		//43
			Add("PI Cohort");		//44
			Add("PARASuppt");		//45
			Add("Discover");		//46
			Add("LangSrc");		    //47
			Add("ProfEng");		    //48
		}

		public static BaseGroupTypeCodesFixed BaseGroupTypeCodes
		{
			get { return baseGroupTypeCodes; }
		}

		/// <summary>
		/// Casts the enum to its int position. A value with no entry throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public string this[BaseGroupTypeEnum index]
		{
			get { return (string) this[(int)index]; }
		}
	}
}
