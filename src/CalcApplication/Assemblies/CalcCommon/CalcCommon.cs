/*
 * Provides the shared base for the calculation classes, combining unit-carrying values, message
 * collection, product database access and cached lookup tables. TValue pairs a number with a UOM
 * id and converts between units of one kind through a base unit, with gauge pressures and volume
 * flows depending on an atmosphere or densities. Database work runs through dataConn, which a
 * derived class supplies or OpenDBConnection creates from the data source file. The Init methods
 * each load one whole table into memory, and the matching Get and check methods only filter those
 * tables. They therefore need the connection first and their Init call before use, and GetPipeData
 * also needs InitSizeIdData. A CalcMessageList has no lists until Init or InitMessaging runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Diagnostics;
using System.Reflection;

namespace CalcCommon
{
	/// <summary>
	/// Common base of the calculation DLLs: units of measure, messages, product database access and
	/// the lookups that the calculations share (sizes, pipe data, ASME B16.34 ratings, ValSpeQ ids).
	/// </summary>
	public class CCalcCommon
	{
		#region Enumerations
		/// <summary>
		/// GetUOMFactor groups these ids into kinds, and conversion is allowed only within one
		/// kind.
		/// </summary>
		public enum UOM { None = 0, PSIA = 1, PSIG = 2, PSID = 3, KPa = 4, DegF = 5, DegR = 6, DegK = 7, PPH = 8, PPS = 9, GPM = 10, MSCFH = 11, INCH = 12, INCHINC = 13, METER = 14, INCH_2 = 15, FEET_2 = 16, FTPERSEC = 17, PCF = 18, DBA = 19 };
		public enum FluidState { Gas = 1, Liquid = 2 };
		/// <summary>
		/// These numbers are the ID_TYPE values that MapID puts into its query.
		/// </summary>
		public enum IDType { UOM = 8, FluidState = 9, ProdFamily = 10, StatType = 11, ThrotStyle = 12, PipeSize = 13, PipeSchedule = 14, MatGrp = 15, Model = 16, Fluid = 17, FlowType = 18 };
		public enum ANSIRatingClass { ANSI_150 = 1, ANSI_300 = 2, ANSI_600 = 3 };
		public enum ValveSize { V0_5 = 1, V1 = 2, V2 = 3, V3 = 4, V4 = 5, V6 = 6, V8 = 7, V10 = 8, V12 = 9 };
		#endregion

		#region Constants
		public const double STD_ATM_PSIA = 14.696;      // Standard atmosphere.
		public const double WATER_PCF = 62.305;         // Water density, lb/ft3.
		public const double AIR_STD_PCF = 0.0763;       // Air density at standard conditions (14.696 psia, 60 deg F), lb/ft3.
		public const double GAS_CONSTANT = 1545.35;     // ft-lbf / (lb-mol deg R)
		/// <summary>
		/// This is an absolute tolerance, not a relative one, so it has the same size for a value
		/// near 1 as for one near 1e6.
		/// </summary>
		private const double TOLERANCE = 1e-9;
		#endregion

		#region TValue Structure
		/// <summary>
		/// A uomId of 0 (None) marks the value as unassigned. A default TValue is therefore
		/// unassigned, and every ConvertTo returns it unchanged.
		/// </summary>
		public struct TValue
		{
			public double value;
			public int uomId;

			public void Assign(double val, UOM uom)
			{
				value = val;
				uomId = (int)uom;
			}

			/// <summary>
			/// Any int is stored here without checking that it names a UOM member.
			/// </summary>
			public void Assign(double val, int uom)
			{
				value = val;
				uomId = uom;
			}

			public bool Assigned()
			{
				return uomId != (int)UOM.None;
			}

			public TValue ConvertTo(UOM uom)
			{
				return ConvertUOM(uom, STD_ATM_PSIA, WATER_PCF, AIR_STD_PCF);
			}

			public TValue ConvertTo(int uom)
			{
				return ConvertTo((UOM)uom);
			}

			// Gauge and absolute pressures through the atmospheric pressure (the standard atmosphere when not set).
			public TValue ConvertTo(UOM uom, TValue atmPress)
			{
				// The atmosphere is first converted to psia itself, so 101.325 kPa gives 101.325 ×
				// 0.1450377 ≈ 14.696.
				return ConvertUOM(uom, atmPress.Assigned() ? atmPress.ConvertTo(UOM.PSIA).value : STD_ATM_PSIA, WATER_PCF, AIR_STD_PCF);
			}

			public TValue ConvertTo(int uom, TValue atmPress)
			{
				return ConvertTo((UOM)uom, atmPress);
			}

			// Mass and volume flows through the specific gravity (GPM against water, MSCFH against air), else as water and air.
			public TValue ConvertTo(UOM uom, double specGrav, bool bySpecGrav)
			{
				// With bySpecGrav false the gravity is 1, so GPM is treated as water and MSCFH as
				// air.
				double sg = bySpecGrav ? specGrav : 1;
				return ConvertUOM(uom, STD_ATM_PSIA, sg * WATER_PCF, sg * AIR_STD_PCF);
			}

			public TValue ConvertTo(int uom, double specGrav, bool bySpecGrav)
			{
				return ConvertTo((UOM)uom, specGrav, bySpecGrav);
			}

			// Mass and volume flows through the actual (GPM) and standard (MSCFH) densities.
			public TValue ConvertTo(UOM uom, Densities density)
			{
				return ConvertUOM(uom, STD_ATM_PSIA, density.actual, density.std);
			}

			public TValue ConvertTo(int uom, Densities density)
			{
				return ConvertTo((UOM)uom, density);
			}

			/// <summary>
			/// The result is in a's unit. For example, 300 PSIG minus 14.696 PSIA converts b to 0
			/// PSIG and gives 300 PSIG.
			/// </summary>
			public static TValue operator -(TValue a, TValue b)
			{
				TValue ret = new TValue();
				ret.Assign(a.value - b.ConvertTo(a.uomId).value, a.uomId);
				return ret;
			}

			/// <summary>
			/// These compare raw doubles without the tolerance helpers. If b's unit is of a
			/// different kind from a's, the conversion throws.
			/// </summary>
			public static bool operator >=(TValue a, TValue b)
			{
				return a.value >= b.ConvertTo(a.uomId).value;
			}

			public static bool operator <=(TValue a, TValue b)
			{
				return a.value <= b.ConvertTo(a.uomId).value;
			}

			/// <summary>
			/// The value goes to the base unit as value × scaleFrom + offsetFrom, then from the
			/// base as (base − offsetTo) / scaleTo. For example, 60 DegF is 519.67 R, which
			/// converts to 519.67 / 1.8 = 288.71 K.
			/// </summary>
			private TValue ConvertUOM(UOM uom, double atmPsia, double liqPCF, double stdPCF)
			{
				if (!Assigned() || uom == UOM.None || uomId == (int)uom)
					return this;

				double scaleFrom, offsetFrom, scaleTo, offsetTo;
				int kindFrom = GetUOMFactor((UOM)uomId, atmPsia, liqPCF, stdPCF, out scaleFrom, out offsetFrom);
				int kindTo = GetUOMFactor(uom, atmPsia, liqPCF, stdPCF, out scaleTo, out offsetTo);
				// A unit of another kind, such as PSIG to DegF, throws InvalidOperationException
				// instead of giving a number.
				if (kindFrom != kindTo)
					throw new InvalidOperationException("Cannot convert " + (UOM)uomId + " to " + uom + ".");

				TValue ret = new TValue();
				ret.Assign((value * scaleFrom + offsetFrom - offsetTo) / scaleTo, uom);
				return ret;
			}

			// The kind of a unit, and its scale and offset to the base unit of that kind.
			private static int GetUOMFactor(UOM uom, double atmPsia, double liqPCF, double stdPCF, out double scale, out double offset)
			{
				offset = 0;
				switch (uom)
				{
					// Pressure, to psia (a PSID is a difference).
					case UOM.PSIA:
					// PSID has no offset, so converting 100 PSID to PSIG gives 100 − 14.696 =
					// 85.304.
					case UOM.PSID:
						scale = 1;
						return 1;
					case UOM.PSIG:
						scale = 1;
						// With this offset, 300 PSIG becomes 314.696 psia under the standard
						// atmosphere.
						offset = atmPsia;
						return 1;
					case UOM.KPa:
						scale = 0.1450377;
						return 1;
					// Temperature, to deg R.
					case UOM.DegF:
						scale = 1;
						offset = 459.67;
						return 2;
					case UOM.DegR:
						scale = 1;
						return 2;
					case UOM.DegK:
						// Kelvin and Rankine share absolute zero, so a scale of 1.8 with no offset
						// is enough.
						scale = 1.8;
						return 2;
					// Flow, to lb/h.
					case UOM.PPH:
						scale = 1;
						return 3;
					case UOM.PPS:
						scale = 3600;
						return 3;
					case UOM.GPM:
						// The scale is gallons per minute to cubic feet per hour (60 / 7.48052)
						// times density. For water, 1 GPM ≈ 8.0208 × 62.305 ≈ 499.7 lb/h.
						scale = 60 / 7.48052 * liqPCF;
						return 3;
					case UOM.MSCFH:
						// For air, 200 MSCFH is 200 × 1000 × 0.0763 = 15260 lb/h. GPM and MSCFH
						// convert to each other through lb/h.
						scale = 1000 * stdPCF;
						return 3;
					// Length, to inches.
					case UOM.INCH:
					case UOM.INCHINC:
						scale = 1;
						return 4;
					case UOM.METER:
						scale = 39.37008;
						return 4;
					// Area, to square inches.
					case UOM.INCH_2:
						scale = 1;
						return 5;
					case UOM.FEET_2:
						scale = 144;
						return 5;
					// Velocity, density and sound have one unit each.
					default:
						scale = 1;
						return 100 + (int)uom;
				}
			}
		}
		#endregion

		#region Data Structures
		/// <summary>
		/// ConvertTo(Densities) uses actual density for GPM and std density for MSCFH.
		/// </summary>
		public struct Densities
		{
			public double actual;
			public double std;
			public double norm;
		}

		public struct FluidData
		{
			public int fluidId;
			public FluidState fluidState;
			public double specGrav;
			public double molWt;
			public double specHtRatio;
			public double fk;
			public TValue vaporPress;
			public TValue critPress;
			public TValue critTemp;
		}

		public struct PipeData
		{
			public int sizeId;
			public int scheduleId;
			public TValue size;
			public TValue od;
			public TValue wallThickness;
			public TValue id;
			public double id_in;
		}

		public struct SizeIdData
		{
			public int sizeId;
			public double size_in;
		}
		#endregion

		#region Messages
		public struct CalcMessage
		{
			public int msgId;
			public bool isError;
			public string[] parameters;
			public string text;
		}

		/// <summary>
		/// Init must run before AddMessage or any Has or Get method, because both lists are created
		/// there.
		/// </summary>
		public class CalcMessageList
		{
			private List<CalcMessage> errors;
			private List<CalcMessage> warnings;

			public void Init()
			{
				errors = new List<CalcMessage>();
				warnings = new List<CalcMessage>();
			}

			/// <summary>
			/// A null parameters argument becomes an empty array, and isError decides which of the
			/// two lists receives the message.
			/// </summary>
			public void AddMessage(int id, bool isError = false, string[] parameters = null, string text = "")
			{
				CalcMessage msg = new CalcMessage() { msgId = id, isError = isError, parameters = parameters ?? new string[] { }, text = text };
				if (isError)
					errors.Add(msg);
				else
					warnings.Add(msg);
			}

			public bool HasErrors()
			{
				return errors.Count > 0;
			}

			public bool HasWarnings()
			{
				return warnings.Count > 0;
			}

			/// <summary>
			/// ToArray returns a new array, so callers cannot change the stored list.
			/// </summary>
			public CalcMessage[] GetErrors()
			{
				return errors.ToArray();
			}

			public CalcMessage[] GetWarnings()
			{
				return warnings.ToArray();
			}

			/// <summary>
			/// The lists are new, and the struct messages are copied by value, but each copy still
			/// refers to the same parameters array.
			/// </summary>
			public CalcMessageList GetCopy()
			{
				CalcMessageList copy = new CalcMessageList();
				copy.errors = new List<CalcMessage>(errors);
				copy.warnings = new List<CalcMessage>(warnings);
				return copy;
			}
		}
		#endregion

		#region Fields
		protected DbConnection dataConn;
		protected bool bValSpeQSizing;
		protected object[] parms;
		protected DataTable dtPipeData;
		protected DataTable dtSizeIdData;
		private DataTable dtASMEB1634Data;
		private string dataSourceFile;
		#endregion

		#region Data Access
		public void SetDataSource(string sourceFile)
		{
			dataSourceFile = sourceFile;
		}

		// Open the product database, on the data source file when there is no connection: "" when open, else the reason.
		protected string OpenDBConnection()
		{
			try
			{
				if (dataConn == null)
					dataConn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + dataSourceFile);
				if (dataConn.State != ConnectionState.Open)
					dataConn.Open();
				return "";
			}
			catch (Exception e)
			{
				return e.Message;
			}
		}

		// Run the SQL with its positional parameters, opening a closed connection and closing it again.
		public static DataTable GetDataTable(DbConnection conn, string sql, object[] sqlParms = null)
		{
			DataTable dt = new DataTable();
			using (DbCommand cmd = conn.CreateCommand())
			{
				cmd.CommandText = sql;
				foreach (object p in sqlParms ?? new object[] { })
				{
					DbParameter parm = cmd.CreateParameter();
					parm.Value = p;
					cmd.Parameters.Add(parm);
				}

				// Only the Closed state triggers opening here, so a connection in any other state
				// is left as it is.
				bool wasClosed = (conn.State == ConnectionState.Closed);
				if (wasClosed)
					conn.Open();
				try
				{
					using (DbDataReader reader = cmd.ExecuteReader())
						dt.Load(reader);
				}
				finally
				{
					if (wasClosed)
						conn.Close();
				}
			}
			return dt;
		}

		// First column of the first row: null when there is no row or the value is null.
		public static object GetScalar(DbConnection conn, string sql, object[] sqlParms = null)
		{
			using (DataTable dt = GetDataTable(conn, sql, sqlParms))
			{
				object value = (dt.Rows.Count == 0) ? null : dt.Rows[0][0];
				return (value == DBNull.Value) ? null : value;
			}
		}

		protected void SetParms(object[] values)
		{
			parms = values;
		}
		#endregion

		#region Helpers
		public static bool eq(double a, double b)
		{
			return Math.Abs(a - b) < TOLERANCE;
		}

		/// <summary>
		/// gt needs a to exceed b by at least 1e-9. With a = 1 and b = 1 − 5e-10, gt is false and
		/// eq is true.
		/// </summary>
		public static bool gt(double a, double b)
		{
			return a - b >= TOLERANCE;
		}

		public static bool lt(double a, double b)
		{
			return b - a >= TOLERANCE;
		}

		public static bool gte(double a, double b)
		{
			return gt(a, b) || eq(a, b);
		}

		public static bool lte(double a, double b)
		{
			return lt(a, b) || eq(a, b);
		}

		public static bool InList(int value, int[] list)
		{
			return Array.IndexOf(list, value) >= 0;
		}

		/// <summary>
		/// NaN and both infinities become 0. For example, 1.0 / 0 gives positive infinity, which
		/// returns 0.
		/// </summary>
		public static double CheckIsNaN(double value)
		{
			return (double.IsNaN(value) || double.IsInfinity(value)) ? 0 : value;
		}

		/// <summary>
		/// Through ref, this replaces whatever list the caller held with a new, initialised one.
		/// </summary>
		protected void InitMessaging(ref CalcMessageList msgList)
		{
			msgList = new CalcMessageList();
			msgList.Init();
		}

		// Debug trace of a structure's fields.
		protected void GetFieldData(object obj)
		{
			foreach (FieldInfo fi in obj.GetType().GetFields())
				Debug.WriteLine(obj.GetType().Name + "." + fi.Name + " = " + fi.GetValue(obj));
		}
		#endregion

		#region ValSpeQ IDs
		// ValSpeQ's id for this calc's (CVR) id, and back, through the id map: 0 where it holds no row.
		protected int CVRIDToVSID(int cvrId, IDType idType)
		{
			return MapID("VALSPEQ_ID", "CVRSPEQ_ID", cvrId, idType);
		}

		protected int VSIDToCVRID(int vsId, IDType idType)
		{
			return MapID("CVRSPEQ_ID", "VALSPEQ_ID", vsId, idType);
		}

		/// <summary>
		/// Both ids are ints placed straight into the SQL. A missing row or a null value becomes 0
		/// through the ?? before Convert.ToInt32.
		/// </summary>
		private int MapID(string toColName, string fromColName, int id, IDType idType)
		{
			string sql = "SELECT " + toColName + " FROM BECKERMOONEY_VALSPEQ_ID_MAP WHERE ID_TYPE = " + (int)idType + " AND " + fromColName + " = " + id + ";";
			return Convert.ToInt32(GetScalar(dataConn, sql) ?? 0);
		}
		#endregion

		#region Units
		// The differential unit of a pressure unit.
		protected UOM GetGenericPressureUOM(UOM uom)
		{
			// PSIG and PSIA map to PSID, and every other unit, KPa included, comes back unchanged.
			return (uom == UOM.PSIG || uom == UOM.PSIA) ? UOM.PSID : uom;
		}

		protected UOM GetAbsolutePressureUOM(UOM uom)
		{
			return (uom == UOM.PSIG) ? UOM.PSIA : uom;
		}

		// Gas density from pressure, temperature, molecular weight and compressibility; liquid density from specific gravity.
		protected double CalcDensity(FluidState fluidState, TValue press, TValue atmPress, TValue temp, double molWt, double z, double specGrav, UOM uom)
		{
			double density;
			if (fluidState == FluidState.Liquid)
				density = specGrav * WATER_PCF;
			else
				density = press.ConvertTo(UOM.PSIA, atmPress).value * 144 * molWt / ((eq(z, 0) ? 1 : z) * GAS_CONSTANT * temp.ConvertTo(UOM.DegR).value);
			// Liquid density ignores pressure and temperature and depends only on specific
			// gravity.
			return new TValue() { value = density, uomId = (int)UOM.PCF }.ConvertTo(uom).value;
		}
		#endregion

		#region Sizes, Pipe Data and Ratings
		protected void InitSizeIdData()
		{
			// This must run before GetSizeIdData or GetPipeData, which only filter the cached
			// table.
			dtSizeIdData = GetDataTable(dataConn, "SELECT VALVE_SIZE_ID, VALVE_SIZE_IN FROM VALVE_SIZE_M;");
		}

		/// <summary>
		/// An unknown size id gives size_in 0.
		/// </summary>
		protected SizeIdData GetSizeIdData(int sizeId)
		{
			SizeIdData ret = new SizeIdData();
			ret.sizeId = sizeId;
			DataRow[] rs = dtSizeIdData.Select("VALVE_SIZE_ID = " + sizeId);
			if (rs.Length > 0)
				ret.size_in = Convert.ToDouble(rs[0]["VALVE_SIZE_IN"]);
			return ret;
		}

		protected void InitPipeData()
		{
			dtPipeData = GetDataTable(dataConn, "SELECT SIZE_ID, SCHEDULE_ID, OD_IN, WALL_IN, ID_IN FROM PIPE_DATA_L;");
		}

		/// <summary>
		/// When no row matches, only the two ids are set, the TValues stay unassigned, and id_in is
		/// 0.
		/// </summary>
		protected PipeData GetPipeData(int sizeId, int scheduleId)
		{
			PipeData ret = new PipeData();
			ret.sizeId = sizeId;
			ret.scheduleId = scheduleId;
			DataRow[] rs = dtPipeData.Select("SIZE_ID = " + sizeId + " AND SCHEDULE_ID = " + scheduleId);
			if (rs.Length > 0)
			{
				ret.size.Assign(GetSizeIdData(sizeId).size_in, UOM.INCH);
				ret.od.Assign(Convert.ToDouble(rs[0]["OD_IN"]), UOM.INCH);
				ret.wallThickness.Assign(Convert.ToDouble(rs[0]["WALL_IN"]), UOM.INCH);
				ret.id_in = Convert.ToDouble(rs[0]["ID_IN"]);
				ret.id.Assign(ret.id_in, UOM.INCH);
			}
			return ret;
		}

		protected void InitASMEB1634Data()
		{
			dtASMEB1634Data = GetDataTable(dataConn, "SELECT RATING_CLASS_ID, MATERIAL_ID, TEMP_DEGF, MAX_PRESS_PSIG FROM ASME_B16_34_RATING_L;");
		}

		// ASME B16.34 pressure-temperature rating of a class and body material, read between temperatures.
		protected bool IsANSIRatingClassOK(ANSIRatingClass ratingClass, int bodyMatId, TValue press, TValue temp)
		{
			double p = press.ConvertTo(UOM.PSIG).value;
			double t = temp.ConvertTo(UOM.DegF).value;
			DataRow[] rs = dtASMEB1634Data.Select("RATING_CLASS_ID = " + (int)ratingClass + " AND MATERIAL_ID = " + bodyMatId, "TEMP_DEGF");
			for (int i = 1; i < rs.Length; i++)
			{
				double t1 = Convert.ToDouble(rs[i - 1]["TEMP_DEGF"]);
				double t2 = Convert.ToDouble(rs[i]["TEMP_DEGF"]);
				double p1 = Convert.ToDouble(rs[i - 1]["MAX_PRESS_PSIG"]);
				double p2 = Convert.ToDouble(rs[i]["MAX_PRESS_PSIG"]);
				if (gte(t, t1) && lte(t, t2))
					return lte(p, p1 + (p2 - p1) * (t - t1) / (t2 - t1));
			}
			return false;
		}

		// Below 1 when the first class is not above the second.
		protected int CompareANSIRatingClasses(ANSIRatingClass ratingClass1, ANSIRatingClass ratingClass2)
		{
			return ((int)ratingClass1).CompareTo((int)ratingClass2);
		}
		#endregion
	}
}
