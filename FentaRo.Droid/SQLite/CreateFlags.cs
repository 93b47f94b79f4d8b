/*
 * Bit flags; AllImplicit (3) equals ImplicitPK (1) OR ImplicitIndex (2).
 */
using System;

#pragma warning disable 1591 // XML docs

namespace SQLite
{
	[Flags]
	public enum CreateFlags
	{
		None = 0,
		ImplicitPK = 1,
		ImplicitIndex = 2,
		AllImplicit = 3,

		AutoIncPK = 4
	}
}
