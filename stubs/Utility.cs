// Stand-in of the maker's Welririx framework (Welririx.Utility, Welririx.Core.Security.Authentication), which can't be had.
using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Security.Authentication;

namespace Welririx.Core.Security.Authentication
{
	/// <summary>The signed-in user; this stand-in has one plain user.</summary>
	public class User { }
}

namespace Welririx.Utility
{
	public static class DateUtils
	{
		/// <summary>
		/// The p_iCount days from p_dStart + p_iOffset; with p_bWorkingDays only Monday to Friday.
		/// </summary>
		public static Result GetDays(ref DateTime[] p_Dates, DateTime p_dStart, int p_iOffset, int p_iCount, bool p_bWorkingDays, bool p_bBackwards, bool p_bHolidays, User p_oUser)
		{
			List<DateTime> l_Dates = new List<DateTime>();
			DateTime l_dDay = p_dStart.AddDays(p_iOffset);
			while (l_Dates.Count < p_iCount)
			{
				if (!p_bWorkingDays || (l_dDay.DayOfWeek != DayOfWeek.Saturday && l_dDay.DayOfWeek != DayOfWeek.Sunday))
				{
					l_Dates.Add(l_dDay);
				}
				l_dDay = l_dDay.AddDays(1);
			}
			p_Dates = l_Dates.ToArray();
			return Result.Success;
		}
	}
}
