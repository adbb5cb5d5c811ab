/*
 * Time and Date are distinct bits, so combining both gives 3.
 */
using System;

namespace SYMETRO.Entities
{
	[Flags]
	public enum EventInstanceFlags
	{
		Time = 0x1,
		Date = 0x2
	}
}
