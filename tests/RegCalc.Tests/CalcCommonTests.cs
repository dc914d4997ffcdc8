/*
 * Checks CCalcCommon's unit-aware TValue arithmetic, its message list and its ANSI rating check
 * against hand-worked numbers. The rating test builds a small subclass whose connection reads the
 * RegCalc.sql script. The Script path defined here is also used by the other test classes.
 */
using System;
using System.Data.OleDb;
using CalcCommon;
using Xunit;
using static CalcCommon.CCalcCommon;

namespace RegCalc.Tests
{
	public class CalcCommonTests
	{
		/// <summary>
		/// Resolved against the test output directory, so RegCalc.sql is found only if it sits
		/// beside the test assembly.
		/// </summary>
		public static readonly string Script = System.IO.Path.Combine(AppContext.BaseDirectory, "RegCalc.sql");

		private static TValue Value(double value, UOM uom)
		{
			TValue ret = new TValue();
			ret.Assign(value, uom);
			return ret;
		}

		[Fact]
		public void PressuresGaugeAndAbsoluteThroughAtmosphericPressure()
		{
			TValue atm = Value(101.325, UOM.KPa);
			// 101.325 kPa is 14.696 psi, so 100 psig is 114.696 psia and 100 psia is 85.304 psig.
			Assert.Equal(114.696, Value(100, UOM.PSIG).ConvertTo(UOM.PSIA, atm).value, 3);
			Assert.Equal(85.304, Value(100, UOM.PSIA).ConvertTo(UOM.PSIG, atm).value, 3);
			Assert.Equal(14.504, Value(100, UOM.KPa).ConvertTo(UOM.PSID).value, 3);
			// 60 psig is about 74.7 psia, just under 75 psia.
			Assert.True(Value(60, UOM.PSIG) <= Value(75, UOM.PSIA));
			Assert.False(Value(60, UOM.PSIG) >= Value(75, UOM.PSIA));
			// The difference of two gauge values stays in the gauge unit, with no atmosphere
			// added.
			Assert.Equal(240.0, (Value(300, UOM.PSIG) - Value(60, UOM.PSIG)).value);
		}

		[Fact]
		public void TemperaturesAndUnsetValues()
		{
			// 60 + 459.67 = 519.67 deg R, and 519.67 / 1.8 = 288.706 K.
			Assert.Equal(519.67, Value(60, UOM.DegF).ConvertTo(UOM.DegR).value, 2);
			Assert.Equal(288.706, Value(60, UOM.DegF).ConvertTo(UOM.DegK).value, 3);
			Assert.Equal(32.0, Value(273.15, UOM.DegK).ConvertTo(UOM.DegF).value, 2);
			// None keeps the number unchanged, an unassigned value stays unassigned, and asking
			// for a temperature as a pressure throws.
			Assert.Equal(7.0, Value(7, UOM.FTPERSEC).ConvertTo(UOM.None).value);
			Assert.False(new TValue().ConvertTo(UOM.FTPERSEC).Assigned());
			Assert.Throws<InvalidOperationException>(() => Value(7, UOM.DegF).ConvertTo(UOM.PSIA));
		}

		[Fact]
		public void FlowsMassAndVolumeByGravityOrDensity()
		{
			// One GPM of water is 8.0208 ft3/h at 62.305 lb/ft3; one MSCFH of air is 1000 ft3/h at 0.0763 lb/ft3.
			Assert.Equal(499.74, Value(1, UOM.GPM).ConvertTo(UOM.PPH, 1.0, true).value, 2);
			// Gravity 0.8 scales the water figure down to 399.79, but with the flag false the
			// gravity is not applied and 499.74 comes back.
			Assert.Equal(399.79, Value(1, UOM.GPM).ConvertTo(UOM.PPH, 0.8, true).value, 2);
			Assert.Equal(499.74, Value(1, UOM.GPM).ConvertTo(UOM.PPH, 0.8, false).value, 2);
			// 1000 x 0.0763 x 0.6 = 45.78 lb/h, and converting that back gives 1 MSCFH.
			Assert.Equal(45.78, Value(1, UOM.MSCFH).ConvertTo(UOM.PPH, 0.6, true).value, 2);
			Assert.Equal(1.0, Value(45.78, UOM.PPH).ConvertTo(UOM.MSCFH, 0.6, true).value, 4);
			Assert.Equal(1.0, Value(3600, UOM.PPH).ConvertTo(UOM.PPS).value, 6);
			Densities density = new Densities() { actual = 50, std = 0.05 };
			// With Densities, the liquid flow uses the actual density (8.0208 x 50 = 401.04) and
			// the gas flow uses the std density (1000 x 0.05 = 50).
			Assert.Equal(401.04, Value(1, UOM.GPM).ConvertTo(UOM.PPH, density).value, 2);
			Assert.Equal(50.0, Value(1, UOM.MSCFH).ConvertTo(UOM.PPH, density).value, 6);
		}

		[Fact]
		public void MessageListKeepsErrorsApartFromWarningsAndCopiesApart()
		{
			CalcMessageList list = new CalcMessageList();
			list.Init();
			list.AddMessage(CRegCalc.WARN_CURRENT_RV_NOT_GOOD);
			list.AddMessage(CRegCalc.WARN_MAX_P1_EXCEEDED, false, new string[] { "2" });
			Assert.False(list.HasErrors());

			// The copy is taken before the error is added and does not follow later changes to the
			// list.
			CalcMessageList copy = list.GetCopy();
			list.AddMessage(CRegCalc.ERR_NO_SUITABLE_VALVES, true, new string[] { }, "text");
			Assert.True(list.HasErrors());
			Assert.Equal("text", list.GetErrors()[0].text);
			Assert.Equal(new[] { CRegCalc.WARN_CURRENT_RV_NOT_GOOD, CRegCalc.WARN_MAX_P1_EXCEEDED }, Array.ConvertAll(list.GetWarnings(), m => m.msgId));
			Assert.Equal("2", list.GetWarnings()[1].parameters[0]);
			Assert.False(copy.HasErrors());
			Assert.Equal(2, copy.GetWarnings().Length);
		}

		/// <summary>
		/// Sets dataConn to the script database before InitASMEB1634Data runs, then checks WCB
		/// bodies.
		/// </summary>
		private class RatingCalc : CCalcCommon
		{
			public RatingCalc()
			{
				dataConn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Script);
				InitASMEB1634Data();
			}

			public bool IsOK(ANSIRatingClass ratingClass, double psig, double degF)
			{
				return IsANSIRatingClassOK(ratingClass, (int)CRegCalc.MatClass.WCB, Value(psig, UOM.PSIG), Value(degF, UOM.DegF));
			}
		}

		[Fact]
		public void ANSIRatingClassOnBothSidesOfTheRating()
		{
			RatingCalc calc = new RatingCalc();
			// 740 psig at 100 deg F is the ANSI 300 limit itself and passes; one psig more fails.
			Assert.True(calc.IsOK(ANSIRatingClass.ANSI_300, 740, 100));
			Assert.False(calc.IsOK(ANSIRatingClass.ANSI_300, 741, 100));
			// Between 100 deg F (740) and 200 deg F (680).
			Assert.True(calc.IsOK(ANSIRatingClass.ANSI_300, 709, 150));
			// Halfway between the two temperatures the limit is 740 - 60 / 2 = 710, so 709 passes
			// and 711 fails.
			Assert.False(calc.IsOK(ANSIRatingClass.ANSI_300, 711, 150));
			Assert.True(calc.IsOK(ANSIRatingClass.ANSI_150, 285, -20));
			// At -30 deg F even 100 psig fails, while at -20 deg F 285 psig passes.
			Assert.False(calc.IsOK(ANSIRatingClass.ANSI_150, 100, -30));
		}
	}
}
