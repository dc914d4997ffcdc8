/*
 * Sizes gas and liquid pressure regulators, regulator pairs in monitor stations, and relief valves
 * for one or more pressure cases, using catalog rows read from database tables. It also predicts
 * noise, velocity, outlet temperature and interstage pressure, and raises warnings. The
 * COM-visible class has three entry points that share the private CalcWork field `work`. DoSizing
 * runs a preliminary or an update pass from a SizingData. ValSpeQIxvavanSizing flattens its input
 * into a SizingData and runs an update-style pass. ValSpeQIxvavanSelection filters the product
 * table for one recommended valve. Every sizing pass starts with InitWork and ProcessInput, which
 * validate the cases and fill their densities, and ends with ProcessOutput. In between, each step
 * reads and rewrites the boxed SizingCase values in work.allCaseData, so the order of steps
 * matters; setting bValSpeQSizing switches many lookups to the IXVAVAN_ table variants.
 */
using System;
using System.Collections.Generic;

using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Collections;
using System.Globalization;
using System.Threading;



using CalcCommon;

namespace RegCalc
{
  /// <summary>
  /// This is the Regulator Calc ASA C# DLL.
  /// </summary>
  [
    System.Runtime.InteropServices.Guid("2E28EB3E-87A5-4612-9716-D8D435680D24"),
    System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual),
    System.Runtime.InteropServices.ProgId("CRegCalc")
  ]
  public class CRegCalc : CalcCommon.CCalcCommon, IRegCalc
  {
	  #region Enumerations
	  /// <summary>
	  /// Sets the direction of each sizing equation. CvCg solves the flow coefficient that the case
	  /// flow needs, and Flow solves the flow that the coefficient already held in the input can
	  /// pass.
	  /// </summary>
	  public enum CalcType { CvCg = 1, Flow = 2 };
	  /// <summary>
	  /// Set only by the two gas equations, from the ratio of pressure drop to inlet pressure. The
	  /// liquid equations leave the output at its default of 0, which matches neither member.
	  /// </summary>
	  public enum FlowType { Critical = 1, Subcritical = 2 };
	  public enum SizingType { Preliminary = 1, Update = 2 };
	  /// <summary>
	  /// Used only for monitor stations. It picks which valve, throttle style and pipe the noise
	  /// calculation uses in CalcRegulatorApplicationResults.
	  /// </summary>
	  public enum WorkerPosition { Upstream = 1, Downstream = 2 };
	  public enum ValveType { Regulator = 1, Relief = 2 };
	  /// <summary>
	  /// ProcessInput derives two flags from this value. Both Monitor members set isMonitorStation,
	  /// which means an upstream and a downstream regulator. Both WithRelief members set hasRelief.
	  /// </summary>
	  public enum StationType { Single = 1, SingleWithRelief = 2, Monitor = 3, MonitorWithRelief = 4 };
	  public enum IxvavanProductFamily { Ixvavan = 1, Flexflo = 2 };
	  /// <summary>
	  /// GetFL and GetFd treat the three Flowgrid members specially, and noise uses its own staged
	  /// path for FlowgridNC. The figure-number builders cover Model900TE, Model83 and Model80.
	  /// </summary>
	  public enum ValveSeries {  Flowgrid = 1, FlowgridSlamShut = 2, FlowMax = 3, Model900TE = 4, Model83 = 5, Model80 = 6, FlowTap = 7, SlamShut = 8, FlowgridNC = 9 };
	  public enum ThrottlePlateStyle { Slotted = 1, DrilledHole = 2, SteppedDrilledHole = 3, Standard = 4, LFRX = 5 };
	  public enum MonitorStationType { Standby = 1, Working = 2 };
	  /// <summary>
	  /// Compared with the capacity unit code the caller passes in, to choose whether results go
	  /// out as Cv or Cg.
	  /// </summary>
	  public enum ValSpeQCapacityUOM { Cv = 135, Cg = 136 };
	  /// <summary>
	  /// SelectSuitableValves and SelectSuitableReliefValves use WBody for liquids and NBody
	  /// otherwise, and also accept rows with body type 0.
	  /// </summary>
	  public enum BodyType { TypeA = 1, NBody = 2, WBody = 3 };
      public enum StationRole { Worker = 1, Monitor = 2, Relief = 3 };
	  /// <summary>
	  /// Only Nitrile_814 and Nitrile_846 are read here, as the default tube materials in
	  /// SelectValvesForValSpeQ.
	  /// </summary>
	  public enum TubeMat { Nitrile_814 = 4, Nitrile_846 = 5, HNBR_740 = 6, HNBR_744 = 7, HNBR_745 = 8, Hydrin_878 = 9, Hydrin_893 = 10, Hydrin_725 = 11, FKM_732 = 12, Nitrile_644 = 13, EPDM_888 = 14 };
	  public enum MatClass { WCB = 18 };
	  #endregion

	  #region SizingData Structure
	  /// <summary>
	  /// Input and output of DoSizing, passed by ref. ProcessInput copies the fields into work, and
	  /// ProcessOutput writes the case results, the suitable lists and the chosen valves back.
	  /// </summary>
	  public struct SizingData
	  {
		  public SizingType sizingType;
		  public IxvavanProductFamily productFamily;
		  public IxvavanProductFamily reliefProductFamily;
		  public ValveSeries valveSeries;
		  public CCalcCommon.FluidData fluidData;
		  public int tubeMatId;
		  public WorkerPosition workerPosition;
		  public int tubeMatID_US;
		  public int tubeMatID_DS;
		  public int tubeMatID_Relief;
		  public CCalcCommon.PipeData inletPipeData;
		  public CCalcCommon.PipeData outletPipeData;
		  public CCalcCommon.PipeData interstagePipeData;
		  public CCalcCommon.PipeData reliefPipeData;
		  public StationType statType;
		  public bool defaultInterstagePressFlag;
		  public bool defaultVaporPressFlag;
		  public double capFactorPct;
		  public double swageFactor;
		  /// <summary>
		  /// Copied into each case's reliefSetPress by ProcessInput when it is assigned and above
		  /// zero, so it overrides any value set per case.
		  /// </summary>
		  public TValue reliefSetPressure;
		  public double reliefSafetyFactorPct;
		  public TValue noiseDistance;
		  public ThrottlePlateStyle throtStyle;
		  public ThrottlePlateStyle dsThrotStyle;
		  public UOM velUnits;
		  public UOM lengthUnits;
		  public int capacityUnits;
		  /// <summary>
		  /// Holds boxed SizingCase values, one per pressure case. ProcessInput copies the list, so
		  /// the caller sees results only after ProcessOutput replaces it.
		  /// </summary>
		  public ArrayList caseData;
		  public ValveData selUpstreamValve;
		  public ValveData selDownstreamValve;
		  public ValveData selReliefValve;
		  public int selUpstreamValveId;
		  public int selDownstreamValveId;
		  public int selReliefValveId;
		  /// <summary>
		  /// Filled only on a preliminary pass. Each entry is a ValveData built from one product
		  /// row, in the query's sort order.
		  /// </summary>
		  public ArrayList suitableValves;
		  public ArrayList suitableReliefValves;
		  public double effStationCg;
          public double effStationCv;
      } 
	  #endregion

	  #region ValSpeQIxvavanSelectionData Structure
	  /// <summary>
	  /// Flat, COM-friendly record for ValSpeQIxvavanSelection. The leading fields carry the search
	  /// limits, and the RecId, TubeMatlId and ThrottlePlateId pairs plus the error fields carry
	  /// the answer back.
	  /// </summary>
	  public struct ValSpeQIxvavanSelectionData
		{
			public int iProductFamilyID;
			public int iFluidType;
			public int iHasMonitor;
			public int iPressureUOM;
			public int iTempUOM;
			public int iCapacityUOM;
			public int iAtmPressureUOM;
			public int iPrefEndConnection;
			public double dAtmPressure;
			public double dMinDeltaP;
			public double dMaxDeltaP;
			public double dMaxInletPress;
			public double dMinInletTemp;
			public double dMaxInletTemp;
			public double dMaxRecommendedCgCv;
			public double dMinRecommendedCgCv;
			public double dMinRecommendedDiameter;
		    public double dMinRecommendedDiameter2;
			public int iRecId;
		    public int iRecId2;
			public int iTubeMatlId;
		    public int iTubeMatlId2;
			public int iThrottlePlateId;
			public int iThrottlePlateId2;
			public int iErrorID;
			/// <summary>
			/// Marshals the message as a BSTR so COM callers receive an ordinary string.
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] 
			public string sErrorMessage;
		}
	  #endregion

	  #region ValSpeQIxvavanSizingData Structure
	  /// <summary>
	  /// Flat, COM-friendly record for ValSpeQIxvavanSizing. ProcessValSpeQInput maps its ids and
	  /// units into a SizingData, and ProcessValSpeQOutput clears and then fills the result fields
	  /// from the first case.
	  /// </summary>
	  public struct ValSpeQIxvavanSizingData
		{
			public int iInletPipeSizeID;
			public int iInletPipeScheduleID;
			public double dInletPipeOD;
			public double dInletPipeWall;
			public int iOutletPipeSizeID;
			public int iOutletPipeScheduleID;
			public double dOutletPipeOD;
			public double dOutletPipeWall;
			public int iInterStagePipeSizeID;
			public int iInterStagePipeScheduleID;
			public double dInterStagePipeOD;
			public double dInterStagePipeWall;
			public int iReliefPipeSizeID;
			public int iReliefPipeScheduleID;
			public double dReliefPipeOD;
			public double dReliefPipeWall;
			public int iStationTypeID;
			public int iProductFamilyID;
			public int iWorkerPosition;
			public int iUpstreamRecID;
			public int iDownstreamRecID;
			public int iReliefRecID;
			public int iUpstreamTubeMatlID;
			public int iDownstreamTubeMatlID;
			public int iReliefTubeMatlID;
			public int iUpstreamThrottlePlateStyleID;
			public int iDownstreamThrottlePlateStyleID;
			public int iReliefThrottlePlateStyleID;
			public int iUpstreamStationRole;
			public int iDownstreamStationRole;
			public int iReliefStationRole;
			public double dCapacityFactor;
			public double dReliefSafetyFactor;
			public double dDistanceToObserver;
			public double dFlowRate;
			public double dInletPressure;
			public double dOutletPressure;
			public double dPressureDrop;
			public double dInletTemp;
			public double dInterstagePressure;
			public double dVaporPressure;
			public double dReliefSetPressure;
			public double dAtmPressure;
			public int iEnterPressureDrop;
			/// <summary>
			/// A value of 0 sets defaultInterstagePressFlag. That lets
			/// CalcRegulatorApplicationResults compute the interstage pressure instead of keeping
			/// the entered one.
			/// </summary>
			public int iManualInterstagePressure;
			public int iManualVaporPressure;
			public int iFluidTypeID;
			public int iFluidID;
			public double dSG;
			public double dMW;
			public double dK;
			public double dCritPress;
			public double dCritTemp;
			public int iFlowUOM;
			public int iPressureUOM;
			public int iTempUOM;
			public int iVelocityUOM;
			public int iPipeValveSizeUOM;
			public int iDistanceUOM;
			public int iCapacityUOM;
			public int iAtmPressureUOM;
			public int iFlowConditionID;
			public double dRecommendedCgCv;
			public double dCalculatedCgCv;
			public double dDPP1;
			public double dMaxFlow;
			public double dNoiseLevel1m;
			public double dNoiseLevelActual;
			public double dOutletVelocity;
			public double dDownstreamVelocity;
			public double dTubeExpansionFactor;
			public double dPctOpen;
			public double dOutletTemp;
			public double dReqReliefCgCv;
		    public double dEffectiveStationCgCv;
			public double dUpstreamRecDiameter;
			public double dDownstreamRecDiameter;
			public double dReliefRecDiameter;
			public int iErrorID;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] 
			public string sErrorMessage;
		}
	  #endregion

	  #region SizingUpdateData Structure
	  public struct SizingUpdateData
	  {
		  public IxvavanProductFamily productFamily;
		  public ValveData upstreamValveData;
		  public ValveData downstreamValveData;
		  public double effStationCg;
		  public double effStationCv;
		  public CCalcCommon.FluidData fluidData;
		  public CCalcCommon.PipeData outletPipeData;
		  public StationType statType;
		  public ArrayList caseData;
		  public TValue noiseDistance;
		  public ThrottlePlateStyle throtStyle;
		  public UOM velUnits;
	  } 
	  #endregion

	  #region SizingCase Structure
	  /// <summary>
	  /// One pressure case. ProcessInput sets valid, and every later step skips cases whose valid
	  /// is false. The sizing steps fill the coefficient, flow, noise and velocity results as they
	  /// run.
	  /// </summary>
	  public struct SizingCase
	  {
		  public bool valid;
		  public TValue inletPress;
		  public TValue outletPress;
		  public TValue atmPress;
		  public TValue flowRate;
		  public TValue inletTemp;
		  public TValue maxFlow;
		  public TValue noiseLevel;
		  public TValue noiseLevelAt1m;
		  public TValue velocity;
		  public TValue interstagePress;
		  public TValue outletTemp;
		  public TValue downstreamPipeVelocity;
		  public TValue vaporPress;
		  public TValue reliefSetPress;
		  public TValue reliefOutletPress;
		  /// <summary>
		  /// Actual, standard and normal densities, filled by ProcessInput from the Z factors
		  /// below. They are used again for flow unit conversions and for velocity.
		  /// </summary>
		  public Densities density;
		  public double calcCg;
		  public double recCg;
		  public double calcCv;
		  public double recCv;
		  /// <summary>
		  /// Pressure drop divided by absolute inlet pressure. The gas equations compare it with
		  /// their critical-flow limit.
		  /// </summary>
		  public double dpp1Ratio;
		  public double supercompFactor;
		  public double appCg;              // Applied Cg
		  public double appCv;              // Applied Cv
		  public double tubeExpFactor;
		  public double pctOpen;
		  public double compStd;
		  public double compNorm;
		  public double calcReliefCg;
		  public double calcReliefCv;
		  /// <summary>
		  /// Regime 1 to 5 from CalcNoiseLevel, or 0 when no regime matched or noise was skipped.
		  /// </summary>
		  public int noiseRegime;
		  /// <summary>
		  /// -1 when the pipe correction term of the noise formula was not a number. DoErrorChecks
		  /// reports that case as WARN_MACH_NUMBER_EXCEEDED.
		  /// </summary>
		  public int noiseStatus;
		  public double recDiamUS;
		  public double recDiamDS;
		  public double recDiamRlf;
		  public FlowType flowType;
	  } 
	  #endregion

	  #region SizingInput Structure
	  /// <summary>
	  /// Built by BuildSizingInputStruct from one case and the coefficients currently held in work,
	  /// and consumed by SizeOneCase and the four family equations.
	  /// </summary>
	  public struct SizingInput
	  {
		  public IxvavanProductFamily productFamily;
		  public TValue inletPress;
		  public TValue outletPress;
		  public TValue atmPress;
		  public TValue flowRate;
		  public TValue inletTemp;
		  public int fluidId;
		  public double specGrav;
		  public double fk;
		  public TValue vaporPress;
		  public TValue critPress;
		  public TValue critTemp;
		  public Densities density;
		  public double capFactorPct;
		  public double reliefSafetyFactorPct;
		  public double swageFactor;
		  public double c1;
		  public double xt;
		  public double fl;
		  public double cv;
		  public double cg;
		  public double OpeningFactor;
		  public double Compressibility;
		  /// <summary>
		  /// Read only by IxvavanGasSizing. A positive value replaces |p1 - p2| as the pressure
		  /// drop, which CalcStageDP relies on for noise-controller stages.
		  /// </summary>
		  public double PressureDropOverride;
		  public CalcType calcType;
	  } 
	  #endregion

	  #region SizingOutput
	  /// <summary>
	  /// Result of one sizing equation. recCg and recCv are filled only by SizeOneCase's capacity
	  /// adjustment for regulators.
	  /// </summary>
	  public struct SizingOutput
	  {
		  public TValue flowRate;
		  public double supercompFactor;
		  public double dpp1Ratio;
		  public double tubeExpFactor;
		  public FlowType flowType;
		  public double cv;
		  public double cg;
		  public double recCv;
		  public double recCg;
	  } 
	  #endregion

	  #region NoiseCalc
	  /// <summary>
	  /// Everything CalcNoiseLevel needs for one case. The coefficients come either from one valve
	  /// or from the station-level work fields, as BuildNoiseCalcInputStruct decides.
	  /// </summary>
	  public struct NoiseCalcInput
	  {
		  public SizingCase sizeCase;
		  public double valveCg;
		  public double valveCv;
		  public double c1;
		  public double fl;
		  public double fd;
		  public PipeData outletPipeData;
		  public FluidData fluidData;
		  public TValue obsDistance;
		  public string FdCode;
		  public string FlCode;
		  public ThrottlePlateStyle throtStyle;
	  }

	  public struct NoiseCalcOutput
	  {
		  public TValue noiseLevel;
		  public int regime;
		  public int status;
	  } 
	  #endregion

      #region ValveData Structure
      public struct ValveCaseData
	  {
		  public bool valid;
		  public TValue flow;
		  public TValue noiseLevel;
		  public TValue velocity;
		  public double appCg;
		  public double appCv;
		  public int noiseRegime;
	  }

	  /// <summary>
	  /// One catalog valve row. SelectSuitableValves, SelectSuitableReliefValves and
	  /// GetValveRecData fill it; a blank numeric column becomes 0, and a 0 limit such as maxDPPsi,
	  /// maxP1 or maxQ turns its check off.
	  /// </summary>
	  public struct ValveData
	  {
		  public IxvavanProductFamily productFamily;
		  public ValveSeries valveSeries;
          public StationRole stationRole;
          public int recId;
		  public int inletSizeId;
		  public int valveSizeId;
		  public int endConnTypeId;
		  public int ratingClassId;
		  /// <summary>
		  /// Both recommended-valve pickers take the first suitable row whose value is exactly 100.
		  /// </summary>
		  public int percentCap;
		  public int bodyMatId;
		  public int tubeMatId;
		  public int portTypeId;
		  public string desc;
		  public string stockNo;
		  public double cg;
		  public double c1;
		  public double cv;
		  public double xt;
		  public double fl;
		  public double fd;
          public double maxDPPsi;
		  public double minTempDegF;
		  public double maxTempDegF;
		  public TValue maxP1;
		  public TValue maxQ;
		  /// <summary>
		  /// Two characters are expected. The first is the Fd code and the second is the FL code,
		  /// read by GetFdCode and GetFLCode.
		  /// </summary>
		  public string noiseCode;
		  public ArrayList perCaseData;
      } 
	  #endregion

      /// <summary>
      /// Codes appended into figure numbers. ProcessInput loads it once per pass through
      /// GetTubeMatInfo.
      /// </summary>
      public struct TubeMatInfo
      {
          public int tubeMatId;
          public string tubeMatRef;
          public string tubeMatCode;
          public string tubeMatCode_Model80;
      } 

	  #region CalcWork Structure
	  /// <summary>
	  /// Per-call workspace that InitWork resets. Most private methods read and write it, so a pass
	  /// stays consistent only when run in the order the entry points use.
	  /// </summary>
	  public struct CalcWork
	  {
		  public TValue pressStd;
		  public TValue tempStd;
		  public TValue pressNorm;
		  public TValue tempNorm;
		  public SizingType sizingType;
		  public IxvavanProductFamily productFamily;
		  public IxvavanProductFamily reliefProductFamily;
		  public ValveSeries valveSeries;
		  public FluidData fluidData;
		  public PipeData inletPipeData;
		  public PipeData outletPipeData;
		  public PipeData interstagePipeData;
		  public PipeData reliefPipeData;
		  public StationType statType;
		  public WorkerPosition workerPosition;
		  /// <summary>
		  /// Both flags are derived in ProcessInput from statType.
		  /// </summary>
		  public bool hasRelief;
		  public bool isMonitorStation;
		  public bool defaultInterstagePressFlag;
		  public double c1;           // Software parameter (Ixvavan only)
		  public double fp;           // Swage Factor
		  public double xt;           // For calc case table in dlg
		  public double fl;           // For calc case table in dlg
		  public double fd;
		  public double cv;
		  public double cg;
		  public double OpeningFactor;
          public double capFactorPct;
		  /// <summary>
		  /// Relief-valve counterparts of the coefficient fields above.
		  /// </summary>
		  public double rvc1;
		  public double rvxt;
		  public double rvfl;
		  public double rvfd;
		  public double rvcv;
		  public double rvcg;
		  public double rva;
		  public double reliefSafetyFactorPct;
		  /// <summary>
		  /// Noise-controller stage coefficients loaded by LoadNCData. If no row matches, they keep
		  /// whatever values they already held.
		  /// </summary>
		  public double nccg;
		  public double ncc1;
		  public double ncfl;
		  public double ncfd;

		  public TValue reliefSetPressure;
		  public double effStationCg;
          public double effStationCv;
          /// <summary>
          /// Working copy of the caller's cases. Steps replace each element after changing it,
          /// because SizingCase is a struct.
          /// </summary>
          public ArrayList allCaseData;
		  public int bodyMatId;
		  public int tubeMatId;
		  public int tubeMatID_US;
		  public int tubeMatID_DS;
		  public int tubeMatID_Relief;
		  /// <summary>
		  /// One-based case number, written before each case is processed so warnings can name the
		  /// case.
		  /// </summary>
		  public int currentCase;
		  public TubeMatInfo tubeMatInfo;
		  public string matGroup;
		  public ArrayList selCaseInputs;
		  public ArrayList suitableValves;
		  public ArrayList suitableReliefValves;
		  public CCalcCommon.CalcMessageList msgList;
		  public TValue noiseDistance;
		  public ThrottlePlateStyle throtStyle;
		  public ThrottlePlateStyle dsThrotStyle;
		  public UOM velUnits;
          /// <summary>
          /// 0 means no valve is selected. SelectSuitableReliefValves resets the relief id and sets
          /// it again only on a stock-number match.
          /// </summary>
          public int selUpstreamValveId;
          public int selDownstreamValveId;
          public int selReliefValveId;
		  public ValveData selUpstreamValve;
		  public ValveData selDownstreamValve;
		  public ValveData selReliefValve;
		  /// <summary>
		  /// Tube material rows cached by InitTubeData and searched in memory by CheckTubeClass,
		  /// CheckTubeTemp, CheckTubeDP and DoReliefErrorChecks.
		  /// </summary>
		  public DataTable dtTubeData;
	  } 
	  #endregion

	  #region ValSpeQAutoSelWork Structure
	  /// <summary>
	  /// Workspace for ValSpeQIxvavanSelection, built by ProcessValSpeQAutoSelInput. Limits are
	  /// held as TValue so they can be converted to PSIG and °F.
	  /// </summary>
	  public struct ValSpeQAutoSelWork
	  {
		  public IxvavanProductFamily productFamily;
		  public CCalcCommon.FluidState fluidState;		
		  public UOM pressUOM;
		  public UOM tempUOM;
		  public int capacityUOM;
		  public int prefEndConnId;
		  public bool hasMonitor;
		  public TValue atmPress;
		  public TValue minDP;
		  public TValue maxDP;
		  public TValue maxInletPress;
		  public TValue minInletTemp;
		  public TValue maxInletTemp; 
		  public double maxRecCgCv;
          public double minRecCgCv;
		  public double minRecDiam;
		  public double minRecDiam2;
		  public int recId;
		  public int recId2;
		  public int tubeMatlId;
		  public int tubeMatlId2;
		  public int throttlePlateId;
		  public int throttlePlateId2;
		  public CalcMessageList msgList;
	  } 
	  #endregion

	  #region Error and Warning Enums
	  /// <summary>
	  /// Code used when an exception is reported. The exception text goes with it as the message
	  /// detail.
	  /// </summary>
	  public const int PLACEHOLDER = 0;
	  public const int ERR_NO_SUITABLE_VALVES = 1;
      public const int ERR_NO_SUITABLE_RELIEF_VALVES = 2;
      public const int WARN_CURRENT_RV_NOT_GOOD = 3;
	  public const int ERR_LIQ_SIZING_NA_FOR_IXVAVAN = 4;
	  public const int WARN_MACH_NUMBER_EXCEEDED = 5;
	  public const int WARN_POSSIBLE_VALVE_ICING = 6;
	  public const int WARN_CALC_CV_EXCEEDS_STATION_CV = 7;
	  public const int WARN_STATION_CV_LESS_THAN_REC_CV = 8;
	  public const int ERR_NO_VALID_INPUT_VALS = 9;
	  public const int WARN_DP_EXCEEDS_MAX_VALVE_DP = 10;
	  public const int WARN_TEMP_OUTSIDE_VALVE_RANGE = 11;
	  public const int WARN_DP_EXCEEDS_MAX_TUBE_DP = 12;
	  public const int WARN_TEMP_OUTSIDE_TUBE_RANGE = 13;
	  public const int WARN_CALC_RELIEF_CV_EXCEEDS_SEL_RELIEF_CV = 14;
	  public const int WARN_DP_EXCEEDS_MAX_RELIEF_DP = 15;
	  public const int WARN_TEMP_OUTSIDE_RELIEF_RANGE = 16;
	  public const int WARN_RELIEF_DP_EXCEEDS_MAX_TUBE_DP = 17;
	  public const int WARN_TUBE_MAT_NOT_REC_FOR_VALVE_CLASS = 18;
	  public const int WARN_TUBE_MAT_NOT_REC_FOR_RELIEF_CLASS = 19;
	  public const int WARN_INLET_PRESS_MUST_BE_GREATER_THAN_SET_PRESS = 20;
	  public const int WARN_RV_OUTLET_PRESS_MUST_BE_LESS_THAN_SET_PRESS = 21;
	  public const int WARN_INLET_PRESS_MUST_BE_GREATER_THAN_OUTLET_PRESS = 22;
	  public const int WARN_OUTLET_VELOCITY_TOO_HIGH = 23;
	  public const int WARN_DOWNSTREAM_VELOCITY_TOO_HIGH = 24;
	  public const int WARN_MAX_FLOW_EXCEEDED = 25;
	  public const int WARN_MAX_P1_EXCEEDED = 26;
	  public const int WARN_NO_SUITABLE_VALVES_FOR_ENDCONN = 27;
	  #endregion

	  // Main module level workspace structure.
	  private CalcWork work;

	  #region Constructors
	  /// <summary>
	  /// Leaves dataConn to the base class. A connection has to exist before any method that
	  /// queries the database is called.
	  /// </summary>
	  public CRegCalc()
      {

      }

		/// <summary>
		/// Each connection overload only stores the connection in the base field dataConn. Opening
		/// and closing are left to the entry points and the base helpers.
		/// </summary>
		public CRegCalc(SqlConnection dataConnIn)
		{
			dataConn = dataConnIn;
		}

		public CRegCalc(OleDbConnection dataConnIn)
		{
			dataConn = dataConnIn;
		}

		public CRegCalc(DbConnection dataConnIn)
		{
			dataConn = dataConnIn;
		}
	  #endregion

	  #region Public Methods

	  /// <summary>
	  /// Returns 0 on success and -1 when the message list holds errors or an exception was thrown;
	  /// messages always receives a copy of the list. A preliminary pass sizes each case and then
	  /// chooses valves, while an update pass evaluates the valves already in sizeData. An error
	  /// added by ProcessInput skips all sizing and leaves sizeData unchanged.
	  /// </summary>
	  public int DoSizing(ref SizingData sizeData, out CalcMessageList messages)
	  {
		  InitDebug();

		  try
		  {
			  //***********************
			  // Setup.
			  //***********************
			  InitWork();
			  ProcessInput(ref sizeData);

			  //***********************
			  // Size.
			  //***********************
			  if (!work.msgList.HasErrors())
			  {

				  //***********************
				  // Preliminary Sizing.
				  //***********************
				  if (sizeData.sizingType == SizingType.Preliminary)
				  {
					  // Fills calcCg/Cv and recCg/Cv in every valid case. SelectSuitableValves
					  // builds its coefficient threshold from those recommended values.
					  DoPreliminarySizing();

					  SelectSuitableValves();
					  if (work.suitableValves.Count > 0)
					  {
						  SelectRecommendedRegulators();
						  // Must run before SizeRelief, because the relief equations use each
						  // case's maxFlow that this step stores.
						  CalcRegulatorApplicationResults();
						  if (work.hasRelief)
						  {
							  SizeRelief();
							  SelectSuitableReliefValves();
							  SelectRecommendedReliefValve();
						  }
					  }
				  }
				  //***********************
				  // Update Regulator.
				  //***********************
				  else
				  {
					  // An update pass skips valve selection and evaluates the upstream,
					  // downstream and relief valves that ProcessInput copied from sizeData.
					  CalcRegulatorApplicationResults();
					  if (work.hasRelief)
					  {
						  SizeRelief();
						  SelectSuitableReliefValves();
						  // SelectSuitableReliefValves sets this id only when the current relief
						  // valve's stock number is among the suitable rows. A 0 here means the
						  // current relief valve no longer fits.
						  if (work.selReliefValveId == 0)
						  {
							  work.msgList.AddMessage(WARN_CURRENT_RV_NOT_GOOD);
							  SelectRecommendedReliefValve();
						  }
					  }
				  }



				  //***********************
				  // Process Outputs.
				  //***********************
				  ProcessOutput(ref sizeData);

			  }
		  }
		  catch (Exception e1)
		  {
			  // Errors already gathered are kept, and the exception is added to them. Otherwise a
			  // fresh list holds only the exception.
			  if (work.msgList.HasErrors())
				  messages = work.msgList.GetCopy();
			  else
			  {
				  messages = new CalcMessageList();
				  messages.Init();
			  }

			  messages.AddMessage(PLACEHOLDER, true, new string[] { }, e1.ToString());
			  return -1;
		  }
		  finally
		  {

		  }

		  // Reached without an exception. The caller gets a copy of the list, so later passes on
		  // this object cannot change it.
		  messages = work.msgList.GetCopy();
		  if (messages.HasErrors())
			  return -1;

		  return 0;
	  }

	  /// <summary>
	  /// Returns 0 once a pass has run, even one that ended with sizing errors. In that case the
	  /// first sizing error or warning comes back in iErrorID and sErrorMessage. It returns -1 when
	  /// the connection fails to open or an exception is thrown. The finally block always closes
	  /// dataConn.
	  /// </summary>
	  public int ValSpeQIxvavanSizing(ref ValSpeQIxvavanSizingData vsData)
	  {
		  // Switches table names to the IXVAVAN_ variants and changes several branches, such as
		  // the per-valve tube materials. The flag is never reset, so it stays on for later calls
		  // on this object.
		  bValSpeQSizing = true;
		  try
		  {
			  // OpenDBConnection returns an empty string on success. Any other text is kept as the
			  // error message.
			  if ((vsData.sErrorMessage = base.OpenDBConnection()) != "")
				  return -1;

			  InitDebug(true);
			  //***********************
			  // Setup.
			  //***********************
			  InitWork();
			  // Builds an Update-type SizingData with a single case, which ProcessInput then
			  // validates like any other input.
			  SizingData sizingData = ProcessValSpeQInput(vsData);
			  ProcessInput(ref sizingData);

			  //***********************
			  // Size.
			  //***********************
			  if (!work.msgList.HasErrors())
			  {

				  // Do preliminary sizing for proper values dependent on station type if 
				  // valve is not passed in.
				  if ((vsData.iUpstreamRecID == 0) ||
					  (work.isMonitorStation && vsData.iDownstreamRecID == 0))
				  {
					  // Fills calcCg/Cv for the case. When a valve is missing,
					  // CalcRegulatorApplicationResults uses these in place of the effective
					  // station coefficient.
					  DoPreliminarySizing();
				  }

				  //***********************
				  // Update Regulator.
				  //***********************
				  CalcRegulatorApplicationResults();

				  if (work.hasRelief)
				  {
					  // Only the required relief coefficient is computed here. No relief valve is
					  // selected on this path.
					  SizeRelief();
				  }

				  //***********************
				  // Process Outputs.
				  //***********************
				  ProcessOutput(ref sizingData);
			  }

			  // Runs even when sizing stopped on an error, so the output record is always cleared
			  // and given an error id.
			  ProcessValSpeQOutput(ref vsData, sizingData);
			  // Frees the tube, pipe and size tables that InitWork loaded. DoSizing does not do
			  // this.
			  CleanUpDataTables();
			  return 0;
		  }
		  catch (Exception e1)
		  {
			  vsData.sErrorMessage = e1.ToString();
			  return -1;
		  }
		  finally
		  {
			  dataConn.Close();
		  }
	  }

	  /// <summary>
	  /// Returns 0 when the search ran, whether or not a valve was found. A recId of 0 comes back
	  /// with an error id and message instead of ids. The product table is disposed and the
	  /// connection closed in finally.
	  /// </summary>
	  public int ValSpeQIxvavanSelection(ref ValSpeQIxvavanSelectionData vsData)
	  {
		  //***********************
		  // Initialize locals.
		  //***********************
		  ValSpeQAutoSelWork vsWork;
		  DataTable dtProductData = null;
		  bValSpeQSizing = true;
		  try
		  {
			  if ((vsData.sErrorMessage = base.OpenDBConnection()) != "")
				  return -1;

			  InitDebug(true);

			  //***********************
			  // Setup.
			  //***********************
			  vsWork = ProcessValSpeQAutoSelInput(vsData);

			  //***********************
			  // Size.
			  //***********************
			  dtProductData = GetProductDataTable();
			  SelectValvesForValSpeQ(ref vsWork, dtProductData);
			  // A recId of 0 means no row passed the filters, or the end-connection preference
			  // removed every row. Either way the reason is in vsWork.msgList.
			  if (vsWork.recId == 0)
			  {
				  vsData.iErrorID = GetVSErrorID(vsWork.msgList);
				  vsData.sErrorMessage = GetErrorMsgFromID(vsData.iErrorID);
			  }
			  else
			  {
				  vsData.iRecId = vsWork.recId;
				  vsData.iRecId2 = vsWork.recId2;
				  // Internal ids are mapped back to the caller's id space before they are
				  // returned. Tube material and throttle plate ids are mapped separately, by id
				  // type.
				  vsData.iTubeMatlId = CVRIDToVSID(vsWork.tubeMatlId, IDType.MatGrp);
				  vsData.iTubeMatlId2 = CVRIDToVSID(vsWork.tubeMatlId2, IDType.MatGrp);
				  vsData.iThrottlePlateId = CVRIDToVSID(vsWork.throttlePlateId, IDType.ThrotStyle);
				  vsData.iThrottlePlateId2 = CVRIDToVSID(vsWork.throttlePlateId2, IDType.ThrotStyle);
			  }

			  return 0;
		  }
		  catch (Exception e1)
		  {
			  vsData.sErrorMessage = e1.ToString();
			  return -1;
		  }
		  finally
		  {
			  if (dtProductData != null)
			  {
				  dtProductData.Clear();
				  dtProductData.Dispose();
			  }

			  dataConn.Close();
		  }
	  }

	  #endregion

	  #region Private Methods

	  //***********************************
	  //* Set Initial Values in Work Area *
	  //***********************************
	  private void InitWork()
	  {
		  // Replaces the whole workspace, which clears every earlier selection, case and
		  // coefficient.
		  work = new CalcWork();

		  InitMessaging(ref work.msgList);

		  // Reference conditions.
		  work.pressStd.Assign(101.325, UOM.KPa);
		  work.pressNorm.Assign(101.325, UOM.KPa);
		  work.tempStd.Assign(288.7, UOM.DegK);
		  work.tempNorm.Assign(273.15, UOM.DegK);

		  // Read primary data tables.
		  InitSizeIdData();
		  InitPipeData();
		  InitASMEB1634Data();
		  InitTubeData();
	  }

	  /// <summary>
	  /// Caches tube material rows together with the temperature limits joined from the material
	  /// table. The WHERE conditions on the joined MAP and PM columns keep only materials that have
	  /// a mapped material row of the fixed part type.
	  /// </summary>
	  private void InitTubeData()
	  {
		  // Frees a table left from an earlier call before the new query replaces it.
		  if (work.dtTubeData != null)
          {
              work.dtTubeData.Clear();
              work.dtTubeData.Dispose();
          }

		  string sql;
		  sql = "SELECT DISTINCT TM.*, PM.MIN_TEMP AS PM_MIN_TEMP, PM.MAX_TEMP AS PM_MAX_TEMP " +
			  " FROM (IXVAVAN_TUBE_MATERIAL_M TM " +
			  " LEFT OUTER JOIN BECKERMOONEY_VALSPEQ_ID_MAP MAP ON TM.TUBE_MATERIAL_ID = MAP.CVRSPEQ_ID) " +
			  " LEFT OUTER JOIN PARTMATERIAL_L PM ON PM.MATERIAL_ID = MAP.VALSPEQ_ID " +
			  " WHERE MAP.ID_TYPE = " + (int)IDType.MatGrp + " AND PM.PART_TYPE_ID = 822 " +
			  " ORDER BY TM.TUBE_MATERIAL_ID;";

		  work.dtTubeData = CalcCommon.CCalcCommon.GetDataTable(dataConn, sql);
	  }

	  // Initialize debugging.
	  private void InitDebug(bool append = false)
	  {
	  }

	  /// <summary>
	  /// Sizes the relief valve for each valid case. The set pressure is the inlet,
	  /// reliefOutletPress is the outlet, and the case's maxFlow is the flow, so
	  /// CalcRegulatorApplicationResults must have run first. Regulator coefficients are set the
	  /// same way as for the regulator pass, averaged over both valves in a monitor station. The
	  /// result has the relief safety factor applied and is stored in calcReliefCg/Cv. An error
	  /// from SizeOneCase stops the loop, and the current case is not written back.
	  /// </summary>
	  private void SizeRelief()
	  {
		  for (int i = 0; i < work.allCaseData.Count; i++)
		  {
			  SizingCase sizeCase = (SizingCase)work.allCaseData[i];

			  if (sizeCase.valid)
			  {
				  work.currentCase = i + 1;

				  // In a monitor station the two valves' coefficients are averaged. For example,
				  // upstream c1 34 and downstream c1 36 give 35.
				  work.c1 = work.isMonitorStation ? (work.selUpstreamValve.c1 + work.selDownstreamValve.c1) / 2 : work.selUpstreamValve.c1;
				  work.xt = work.isMonitorStation ? (work.selUpstreamValve.xt + work.selDownstreamValve.xt) / 2 : work.selUpstreamValve.xt;
				  if (work.productFamily == IxvavanProductFamily.Flexflo)
				  {
					  work.fl = work.isMonitorStation ? (work.selUpstreamValve.fl + work.selDownstreamValve.fl) / 2 : work.selUpstreamValve.fl;
					  work.fd = work.isMonitorStation ? (work.selUpstreamValve.fd + work.selDownstreamValve.fd) / 2 : work.selUpstreamValve.fd;
				  }

				  double aUp = 0;
				  double aDown = 0;

				  // Tube Expansion
				  if (!bValSpeQSizing)
				  {
					  // Outside the ValSpeQ path a single tube material applies to both valves.
					  // ValSpeQ input supplies one per valve.
					  work.tubeMatID_US = work.tubeMatId;
					  work.tubeMatID_DS = work.tubeMatId;
				  }
				  // A valve without a record gets an opening factor of 1. Otherwise the factor
				  // comes from the tube expansion table for the case's pressure drop.
				  aUp = work.selUpstreamValve.recId == 0 ? 1 : CalcValveOpeningFactor(sizeCase.inletPress, sizeCase.outletPress, sizeCase.atmPress, work.selUpstreamValve, work.tubeMatID_US);
				  if (work.isMonitorStation)
				  {
					  aDown = work.selDownstreamValve.recId == 0 ? 1 : CalcValveOpeningFactor(sizeCase.inletPress, sizeCase.outletPress, sizeCase.atmPress, work.selDownstreamValve, work.tubeMatID_DS);
				  }
				  work.OpeningFactor = work.isMonitorStation ? (aUp + aDown) / 2 : aUp;

				  if (bValSpeQSizing)
				  {
					  // For ValSpeQ use passed CaseData Recommended for the corresponding Case Number.  The Recommended from the
					  // Monitor Case Data is to be the worst case of CV or CG.  The pair of upstream and downstream valve from 
					  // ValSpeQ will be used to calculate forgaining CV or CG.
					  if ((work.selUpstreamValve.recId == 0) ||
						  (work.isMonitorStation && work.selDownstreamValve.recId == 0))
					  {
						  work.cv = sizeCase.calcCv;
						  work.cg = sizeCase.calcCg;
					  }
					  else
					  {
						  work.cv = work.effStationCv;
						  work.cg = work.effStationCg;
					  }
				  }
				  else
				  {
					  // For PFExpress use effective station CV or CG.
					  work.cv = work.effStationCv;
					  work.cg = work.effStationCg;
				  }

				  // Swage Factor (FP)
				  work.fp = eq(work.effStationCv, 0) ? 1 : CalcFp(work.effStationCv,
					  work.isMonitorStation ?
					  (GetSizeIdData(work.selUpstreamValve.valveSizeId).size_in + GetSizeIdData(work.selDownstreamValve.valveSizeId).size_in) / 2 :
					  GetSizeIdData(work.selUpstreamValve.valveSizeId).size_in);

				  SizingInput sizeInput = BuildSizingInputStruct(sizeCase, CalcType.CvCg, ValveType.Relief);
				  SizingOutput sizeOutput = SizeOneCase(sizeInput, ValveType.Relief);
				  // SizeOneCase returns a zeroed output once errors exist, so the pass stops
				  // before storing zeros.
				  if (work.msgList.HasErrors()) return;

				  sizeCase.calcReliefCg = sizeOutput.cg;
				  sizeCase.calcReliefCv = sizeOutput.cv;
				  sizeCase.tubeExpFactor = sizeOutput.tubeExpFactor;

				  if (work.productFamily == IxvavanProductFamily.Ixvavan)
				  {
					  work.fl = work.isMonitorStation ? (GetFL(work.selUpstreamValve, sizeCase) + GetFL(work.selDownstreamValve, sizeCase)) / 2 : GetFL(work.selUpstreamValve, sizeCase);
					  work.fd = work.isMonitorStation ? (GetFd(work.selUpstreamValve, sizeCase) + GetFd(work.selDownstreamValve, sizeCase)) / 2 : GetFd(work.selUpstreamValve, sizeCase);
				  }

				  work.allCaseData[i] = sizeCase;
			  }
		  }
	  }

	  /// <summary>
	  /// Collects every catalog row able to serve as the relief valve for all valid cases. Rows
	  /// must belong to the same product family, meet the largest required relief coefficient, have
	  /// a MAX_P1 at or above the highest set pressure in PSIG, and have a suitable body type. No
	  /// rows adds an error. Otherwise the current relief selection is kept only if its stock
	  /// number is still present.
	  /// </summary>
	  private void SelectSuitableReliefValves()
	  {
		  string sql;
		  string cgCvCode;
		  string cgCvColName;
		  int bodyTypeId;

		  if (work.suitableReliefValves == null)
			  work.suitableReliefValves = new ArrayList();
		  else
			  work.suitableReliefValves.Clear();

		  double maxCg = 0;
		  double maxCv = 0;
		  double highestRelSetPress = 0;

		  for (int icase = 0; icase < work.allCaseData.Count; icase++)
		  {
			  SizingCase sizeCase = (SizingCase)work.allCaseData[icase];
			  if (sizeCase.valid)
			  {
				  // Set pressures are compared in gauge units. Each case converts with its own
				  // atmospheric pressure, because the catalog MAX_P1 is stored in PSIG.
				  double setPressAbsEql = sizeCase.reliefSetPress.ConvertTo(UOM.PSIG, sizeCase.atmPress).value;

				  if (gt(setPressAbsEql, highestRelSetPress))
					  highestRelSetPress = setPressAbsEql;

				  if (gt(sizeCase.calcReliefCg, maxCg))
					  maxCg = sizeCase.calcReliefCg;
				  if (gt(sizeCase.calcReliefCv, maxCv))
					  maxCv = sizeCase.calcReliefCv;
			  }
		  }

		  cgCvCode = "";
		  cgCvColName = "";
		  // Ixvavan gas sizing works in Cg, and every other combination works in Cv. The same rule
		  // chooses the filter column and the sort column.
		  if (work.productFamily == IxvavanProductFamily.Ixvavan && work.fluidData.fluidState != FluidState.Liquid)
		  {
			  // The invariant culture keeps a decimal point in the SQL text whatever the thread
			  // culture. For example, 123.4 stays 123.4 and does not become 123,4.
			  cgCvCode = "CG >= " + maxCg.ToString(CultureInfo.InvariantCulture);
			  cgCvColName = "CG";
		  }
		  else
		  {
			  cgCvCode = "CV >= " + maxCv.ToString(CultureInfo.InvariantCulture);
			  cgCvColName = "CV";
		  }

		  bodyTypeId = (work.fluidData.fluidState == FluidState.Liquid ? (int)BodyType.WBody : (int)BodyType.NBody);
		  sql = @"SELECT PDL.*, SIZ.VALVE_SIZE_IN " +
			  " FROM PRODUCT_DATA_L PDL, VALVE_SIZE_M SIZ " +
			  " WHERE (PDL.INLET_SIZE_ID = SIZ.VALVE_SIZE_ID) " +
              " AND (PRODUCT_FAMILY_ID = " + (int)work.productFamily + ") " +
              " AND (" + cgCvCode + ") " +
              " AND (MAX_P1 >= " + highestRelSetPress.ToString(CultureInfo.InvariantCulture) + ") " +
			  " AND (BODY_TYPE_ID IN (0, " + bodyTypeId + ")) ";

		  // valveSeries ascending because Model 900/TE must be pick last.
		  sql += " ORDER BY VALVE_SERIES_ID, VALVE_SIZE_IN, PERCENT_CAPACITY, TUBE_TYPE_ID, ORIFICE_SIZE_ID, " + cgCvColName + ", RATING_CLASS_ID;";

		  DataTable dt = CalcCommon.CCalcCommon.GetDataTable(dataConn, sql);
		  if (dt.Rows.Count == 0)
		  {
			  work.msgList.AddMessage(ERR_NO_SUITABLE_RELIEF_VALVES, true);
			  dt.Clear();
			  dt.Dispose();
			  return;
		  }

		  for (int i = 0; i < dt.Rows.Count; i++)
		  {
			  DataRow r = dt.Rows[i];
			  ValveData vdata;
			  vdata = new ValveData();
			  vdata.productFamily = work.productFamily;
			  vdata.valveSeries = (ValveSeries)Convert.ToInt32(r["VALVE_SERIES_ID"].ToString());
			  vdata.recId = Convert.ToInt32(r["ID"].ToString());
			  vdata.inletSizeId = Convert.ToInt32(r["INLET_SIZE_ID"].ToString());
			  vdata.valveSizeId = Convert.ToInt32(r["VALVE_SIZE_ID"].ToString());
			  vdata.endConnTypeId = Convert.ToInt32(r["END_CONN_TYPE_ID"].ToString());
			  vdata.ratingClassId = Convert.ToInt32(r["RATING_CLASS_ID"].ToString());
			  vdata.percentCap = Convert.ToInt32(r["PERCENT_CAPACITY"].ToString());
			  vdata.desc = r["DESCRIPTION"].ToString();
			  vdata.stockNo = r["STOCK_NO"].ToString();
			  // Blank limits become 0, which the error checks treat as no limit. MAX_P1 is read as
			  // PSIG and MAX_Q as GPM.
			  vdata.maxP1 = new TValue() { value = r["MAX_P1"].ToString() == "" ? 0 : Convert.ToDouble(r["MAX_P1"].ToString()), uomId = (int)UOM.PSIG };
			  vdata.maxQ = new TValue() { value = r["MAX_Q"].ToString() == "" ? 0 : Convert.ToDouble(r["MAX_Q"].ToString()), uomId = (int)UOM.GPM };
			  vdata.noiseCode = r["NOISE_CODE"].ToString();
			  vdata.portTypeId = Convert.ToInt32(r["PORT_TYPE_ID"].ToString());
			  vdata.cv = (r["CV"].ToString() == "" ? 0 : Convert.ToDouble(r["CV"].ToString()));
			  vdata.cg = (r["CG"].ToString() == "" ? 0 : Convert.ToDouble(r["CG"].ToString()));
			  vdata.c1 = (r["C1"].ToString() == "" ? 0 : Convert.ToDouble(r["C1"].ToString()));
			  vdata.xt = (r["XT"].ToString() == "" ? 0 : Convert.ToDouble(r["XT"].ToString()));
			  vdata.fl = (r["FL"].ToString() == "" ? 0 : Convert.ToDouble(r["FL"].ToString()));
			  vdata.fd = (r["FD"].ToString() == "" ? 0 : Convert.ToDouble(r["FD"].ToString()));
			  vdata.maxDPPsi = (r["MAX_DP_PSI"].ToString() == "" ? 0 : Convert.ToDouble(r["MAX_DP_PSI"].ToString()));
			  vdata.minTempDegF = 0;
			  vdata.maxTempDegF = 0;
			  // The three series listed get a stock number built from their catalog fields and the
			  // tube material. Other series keep the catalog STOCK_NO.
			  switch (vdata.valveSeries)
			  {
				  case ValveSeries.Model900TE:
					  vdata.stockNo = GetFigureNumberFlexfloModel900TE(vdata);
					  break;
				  case ValveSeries.Model83:
					  vdata.stockNo = GetFigureNumberFlexfloModel83(vdata);
					  break;
				  case ValveSeries.Model80:
					  vdata.stockNo = GetFigureNumberFlexfloModel80(vdata, bodyTypeId);
					  break;
			  }
			  work.suitableReliefValves.Add(vdata);
		  }

		  if (work.suitableReliefValves.Count == 0)
			  work.msgList.AddMessage(ERR_NO_SUITABLE_RELIEF_VALVES, true);
		  else
		  {
			  // Keep the current relief valve selected when it is still among the suitable ones.
			  work.selReliefValveId = 0;
			  if (work.selReliefValve.stockNo != null && work.selReliefValve.stockNo != "")
			  {
				  foreach (ValveData vdata in work.suitableReliefValves)
				  {
					  // Look for an exact match.
					  if (vdata.stockNo.ToUpper() == work.selReliefValve.stockNo.ToUpper())
					  {
						  work.selReliefValveId = vdata.recId;
						  break;
					  }
				  }
			  }
		  }

		  dt.Clear();
		  dt.Dispose();
	  }

	  /// <summary>
	  /// Collects catalog regulators able to serve every valid case. A row must meet the largest
	  /// recommended Cg or Cv, scaled up for monitor stations, and a MAX_P1 at or above the highest
	  /// inlet pressure in PSIG. It must also have a suitable body type and pass the
	  /// pressure-temperature rating check for its body material. Results go into
	  /// work.suitableValves in the query's sort order, and an empty result adds an error.
	  /// </summary>
	  private void SelectSuitableValves()
	  {
		  string sql = "";
		  string cgCvCode = "";
		  string cgCvColName = "";

		  if (work.suitableValves == null)
			  work.suitableValves = new ArrayList();
		  else
			  work.suitableValves.Clear();

		  double maxCg = 0;
		  double maxCv = 0;
		  double maxFlow = 0;
		  double maxInletPressure = 0;
		  double maxInletTemp = 0;

		  for (int i = 0; i < work.allCaseData.Count; i++)
		  {
			  SizingCase sizeCase = (SizingCase)work.allCaseData[i];
			  if (sizeCase.valid)
			  {
				  double inPress = sizeCase.inletPress.ConvertTo(UOM.PSIG, sizeCase.atmPress).value;
				  double inTemp = sizeCase.inletTemp.ConvertTo(UOM.DegF).value;

				  if (gt(inPress, maxInletPressure))
					  maxInletPressure = inPress;
				  if (gt(inTemp, maxInletTemp))
					  maxInletTemp = inTemp;
				  if (gt(sizeCase.recCg, maxCg))
					  maxCg = sizeCase.recCg;
				  if (gt(sizeCase.recCv, maxCv))
					  maxCv = sizeCase.recCv;
				  if (work.fluidData.fluidState == FluidState.Liquid)
				  {
					  // Only liquid flows are collected into maxFlow, and it is not used later in
					  // this method.
					  double flow = sizeCase.flowRate.ConvertTo(UOM.GPM, work.fluidData.specGrav, true).value;
					  if (gt(flow, maxFlow))
						  maxFlow = flow;
				  }
			  }
		  }

		  cgCvCode = "";
		  cgCvColName = "";
		  double safetyFactorIC = 1;

		  // Monitor stations need a larger single valve capacity.
		  if (work.isMonitorStation)
			  safetyFactorIC = Math.Sqrt(2);

		  if (work.productFamily == IxvavanProductFamily.Ixvavan && work.fluidData.fluidState != FluidState.Liquid)
		  {
			  // With two valves the threshold is multiplied by √2, about 1.414. A largest
			  // recommended Cg of 500 therefore queries CG >= 707.1.
			  cgCvCode = "CG >= " + (maxCg * safetyFactorIC).ToString(CultureInfo.InvariantCulture);
			  cgCvColName = "CG";
		  }
		  else
		  {
			  cgCvCode = "CV >= " + (maxCv * safetyFactorIC).ToString(CultureInfo.InvariantCulture);
			  cgCvColName = "CV";
		  }

		  int bodyTypeId = (work.fluidData.fluidState == FluidState.Liquid ? (int)BodyType.WBody : (int)BodyType.NBody);
		  sql = "SELECT PDL.*, SIZ.VALVE_SIZE_IN " +
			  " FROM PRODUCT_DATA_L PDL, VALVE_SIZE_M SIZ " +
			  " WHERE (PDL.INLET_SIZE_ID = SIZ.VALVE_SIZE_ID) " +
              " AND (PRODUCT_FAMILY_ID = " + (int)work.productFamily + ") " +
              " AND (" + cgCvCode + ") " +
              " AND (MAX_P1 >= " + maxInletPressure.ToString(CultureInfo.InvariantCulture) + ") " +
			  " AND (BODY_TYPE_ID IN (0, " + bodyTypeId + ")) " ;

		  // valveSeries ascending because Model 900/TE must be pick last.
		  sql += " ORDER BY VALVE_SERIES_ID, VALVE_SIZE_IN, PERCENT_CAPACITY, TUBE_TYPE_ID, ORIFICE_SIZE_ID, " + cgCvColName + ", RATING_CLASS_ID;";

		  DataTable dt = CalcCommon.CCalcCommon.GetDataTable(dataConn, sql);
		  if (dt.Rows.Count == 0)
		  {
			  work.msgList.AddMessage(ERR_NO_SUITABLE_VALVES, true);
			  dt.Clear();
			  dt.Dispose();
			  return;
		  }

		  for (int i = 0; i < dt.Rows.Count; i++)
		  {
			  DataRow r = dt.Rows[i];
			  ValveData vdata;
			  vdata = new ValveData();
			  vdata.productFamily = work.productFamily;
			  vdata.valveSeries = (ValveSeries)Convert.ToInt32(r["VALVE_SERIES_ID"].ToString());
			  vdata.recId = Convert.ToInt32(r["ID"].ToString());
			  vdata.inletSizeId = Convert.ToInt32(r["INLET_SIZE_ID"].ToString());
			  vdata.valveSizeId = Convert.ToInt32(r["VALVE_SIZE_ID"].ToString());
			  vdata.endConnTypeId = Convert.ToInt32(r["END_CONN_TYPE_ID"].ToString());
			  vdata.ratingClassId = Convert.ToInt32(r["RATING_CLASS_ID"].ToString());
			  vdata.percentCap = Convert.ToInt32(r["PERCENT_CAPACITY"].ToString());
			  vdata.desc = r["DESCRIPTION"].ToString();
			  vdata.stockNo = r["STOCK_NO"].ToString();
			  vdata.maxP1 = new TValue() { value = r["MAX_P1"].ToString() == "" ? 0 : Convert.ToDouble(r["MAX_P1"].ToString()), uomId = (int)UOM.PSIG };
			  vdata.maxQ = new TValue() { value = r["MAX_Q"].ToString() == "" ? 0 : Convert.ToDouble(r["MAX_Q"].ToString()), uomId = (int)UOM.GPM };
			  vdata.noiseCode = r["NOISE_CODE"].ToString();
			  vdata.bodyMatId = (r["BODY_MAT_ID"].ToString() == "" ? 0 : Convert.ToInt32(r["BODY_MAT_ID"].ToString()));
			  vdata.portTypeId = Convert.ToInt32(r["PORT_TYPE_ID"].ToString());
			  vdata.cv = (r["CV"].ToString() == "" ? 0 : Convert.ToDouble(r["CV"].ToString()));
			  vdata.cg = (r["CG"].ToString() == "" ? 0 : Convert.ToDouble(r["CG"].ToString()));
			  vdata.c1 = (r["C1"].ToString() == "" ? 0 : Convert.ToDouble(r["C1"].ToString()));
			  vdata.xt = (r["XT"].ToString() == "" ? 0 : Convert.ToDouble(r["XT"].ToString()));
			  vdata.fl = (r["FL"].ToString() == "" ? 0 : Convert.ToDouble(r["FL"].ToString()));
			  vdata.fd = (r["FD"].ToString() == "" ? 0 : Convert.ToDouble(r["FD"].ToString()));
			  vdata.maxDPPsi = (r["MAX_DP_PSI"].ToString() == "" ? 0 : Convert.ToDouble(r["MAX_DP_PSI"].ToString()));
			  vdata.minTempDegF = 0;
			  vdata.maxTempDegF = 0;
			  switch (vdata.valveSeries)
			  {
				  case ValveSeries.Model900TE:
					  vdata.stockNo = GetFigureNumberFlexfloModel900TE(vdata);
					  break;
				  case ValveSeries.Model83:
					  vdata.stockNo = GetFigureNumberFlexfloModel83(vdata);
					  break;
				  case ValveSeries.Model80:
					  vdata.stockNo = GetFigureNumberFlexfloModel80(vdata, bodyTypeId);
					  break;
			  }

			  bool valveOK = true;
			  // The rating check runs only when both the body material and the rating class are
			  // known. A row missing either is accepted without it.
			  if (vdata.bodyMatId != 0)
			  {
				  if (vdata.ratingClassId != 0)
				  {
					  if (!CheckANSIRating(maxInletPressure, maxInletTemp, vdata.ratingClassId, vdata.bodyMatId))
					  {
						  valveOK = false;
					  }
				  }
			  }
			  if (valveOK)
			  {
				  work.suitableValves.Add(vdata);
			  }
		  }

		  if (work.suitableValves.Count == 0)
			  work.msgList.AddMessage(ERR_NO_SUITABLE_VALVES, true);

		  dt.Clear();
		  dt.Dispose();
	  }

	  /// <summary>
	  /// Chooses the first suitable valve whose percentCap is 100, in the query's sort order. A
	  /// monitor station uses the same valve upstream and downstream. With no 100 percent valve the
	  /// id stays 0 and the selected struct is left unchanged.
	  /// </summary>
	  private void SelectRecommendedRegulators()
	  {
		  if (work.suitableValves.Count == 0)
			  return;

		  int valveId = 0;

          //Find 100 percent valve 
          for (int i = 0; i < work.suitableValves.Count; i++)
          {
              ValveData vdata = (ValveData)work.suitableValves[i];
              if (vdata.percentCap == 100)
              {
                  valveId = vdata.recId;
                  break;
              }
          }
		  work.selUpstreamValveId = valveId;

		  foreach (ValveData vdata in work.suitableValves)
		  {
			  if (vdata.recId == valveId)
			  {
				  work.selUpstreamValve = vdata;
				  break;
			  }
		  }

		  if (work.isMonitorStation)
		  {
			  work.selDownstreamValve = work.selUpstreamValve;
			  work.selDownstreamValveId = valveId;
		  }
	  }

	  /// <summary>
	  /// Chooses the first suitable relief valve with percentCap 100, the same way as for
	  /// regulators. It then runs the relief checks for every valid case and, for Flexflo, checks
	  /// that the tube material's maximum rating covers the relief valve's rating class.
	  /// </summary>
	  private void SelectRecommendedReliefValve()
	  {
		  if (work.suitableReliefValves.Count == 0)
			  return;

		  int valveId = 0;

          //Find 100 percent valve 
          for (int i = 0; i < work.suitableReliefValves.Count; i++)
          {
              ValveData vdata = (ValveData)work.suitableReliefValves[i];
              if (vdata.percentCap == 100)
              {
                  valveId = vdata.recId;
                  break;
              }
          }

		  work.selReliefValveId = valveId;

		  foreach (ValveData vdata in work.suitableReliefValves)
		  {
			  if (vdata.recId == valveId)
			  {
				  work.selReliefValve = vdata;
				  break;
			  }
		  }

		  // Work through pipe error checks again, and this time include relief throat pressure.
		  for (int i = 0; i < work.allCaseData.Count; i++)
		  {
			  SizingCase sizeCase = (SizingCase)work.allCaseData[i];
			  if (sizeCase.valid)
			  {
				  work.currentCase = i + 1;
				  DoReliefErrorChecks(sizeCase);
			  }
		  }

		  if (work.productFamily == IxvavanProductFamily.Flexflo && work.tubeMatId > 0 &&
			  !CheckTubeClass(work.tubeMatId, work.selReliefValve.ratingClassId))
		  {
			  work.msgList.AddMessage(WARN_TUBE_MAT_NOT_REC_FOR_RELIEF_CLASS);
		  }
	  }

	  /// <summary>
	  /// Sizes every valid case with placeholder valve coefficients before any valve is chosen. The
	  /// values match GetValveRecData's defaults, and opening, swage and coefficient inputs are
	  /// neutral. Errors stop the loop before the current case is stored.
	  /// </summary>
	  private void DoPreliminarySizing()
	  {
		  // Initial values for max flow and noise calculations.
		  work.c1 = 35;
		  work.xt = 0.5;
		  work.fl = Math.Sqrt(0.62);
		  work.fd = 1;
		  work.fp = 1;
		  work.OpeningFactor = 1;
		  work.cg = 0;
		  work.cv = 0;

		  for (int i = 0; i < work.allCaseData.Count; i++)
		  {
			  SizingCase sizeCase = (SizingCase)work.allCaseData[i];

			  if (sizeCase.valid)
			  {
				  SizingInput sizeInput = BuildSizingInputStruct(sizeCase, CalcType.CvCg, ValveType.Regulator);
				  SizingOutput sizeOutput = SizeOneCase(sizeInput, ValveType.Regulator);

				  GetFieldData(sizeInput);
				  GetFieldData(sizeOutput);

				  if (work.msgList.HasErrors())
					  return;

				  SavePrelimSizingOutputs(ref sizeCase, sizeOutput);
				  GetFieldData(sizeCase);
				  work.allCaseData[i] = sizeCase;
			  }
		  }
	  }

	  /// <summary>
	  /// Copies only the preliminary coefficients and flow data. tubeExpFactor and the applied
	  /// values are left to CalcRegulatorApplicationResults.
	  /// </summary>
	  private void SavePrelimSizingOutputs(ref SizingCase sizeCase, SizingOutput sizeOutput)
	  {
		  sizeCase.calcCg = sizeOutput.cg;
		  sizeCase.calcCv = sizeOutput.cv;
		  sizeCase.recCg = sizeOutput.recCg;
		  sizeCase.recCv = sizeOutput.recCv;
		  sizeCase.dpp1Ratio = sizeOutput.dpp1Ratio;
		  sizeCase.flowType = sizeOutput.flowType;
		  sizeCase.supercompFactor = sizeOutput.supercompFactor;
	  }

	  /// <summary>
	  /// Evaluates the selected valves for every valid case. It computes the effective station
	  /// coefficient, then for each case the maximum flow, the applied and recommended
	  /// coefficients, FL and Fd, noise, velocity, interstage pressure, percent open, outlet
	  /// temperature and, on the ValSpeQ path, recommended diameters. Each case ends with
	  /// DoErrorChecks. Flexflo passes outside ValSpeQ then check the tube material against the
	  /// valve rating classes.
	  /// </summary>
	  private void CalcRegulatorApplicationResults()
	  {
		  // Initialize applied Cg Cv
		  work.effStationCg = work.selUpstreamValve.cg;
		  if (work.isMonitorStation)
		  {
			  // Two valves in series combine as 1/√(1/cg1² + 1/cg2²). For example, 100 and 100
			  // give about 70.71. If either valve's coefficient is 0, the station value is 0.
			  work.effStationCg = !eq(work.selUpstreamValve.cg, 0) && !eq(work.selDownstreamValve.cg, 0) ? Math.Sqrt(1 / (1 / Math.Pow(work.selUpstreamValve.cg, 2) + 1 / Math.Pow(work.selDownstreamValve.cg, 2))) : 0;
		  }

		  work.effStationCv = work.selUpstreamValve.cv;
		  if (work.isMonitorStation)
		  {
			  work.effStationCv = !eq(work.selUpstreamValve.cv, 0) && !eq(work.selDownstreamValve.cv, 0) ? Math.Sqrt(1 / (1 / Math.Pow(work.selUpstreamValve.cv, 2) + 1 / Math.Pow(work.selDownstreamValve.cv, 2))) : 0;
		  }

		  for (int i = 0; i < work.allCaseData.Count; i++)
		  {
			  SizingCase sizeCase = (SizingCase)work.allCaseData[i];
			  if (sizeCase.valid)
			  {
				  work.currentCase = i + 1;

				  work.c1 = work.isMonitorStation ? (work.selUpstreamValve.c1 + work.selDownstreamValve.c1) / 2 : work.selUpstreamValve.c1;
				  work.xt = work.isMonitorStation ? (work.selUpstreamValve.xt + work.selDownstreamValve.xt) / 2 : work.selUpstreamValve.xt;
				  if (work.productFamily == IxvavanProductFamily.Flexflo)
				  {
					  work.fl = work.isMonitorStation ? (work.selUpstreamValve.fl + work.selDownstreamValve.fl) / 2 : work.selUpstreamValve.fl;
					  work.fd = work.isMonitorStation ? (work.selUpstreamValve.fd + work.selDownstreamValve.fd) / 2 : work.selUpstreamValve.fd;
				  }

				  double aUp = 0;
				  double aDown = 0;

				  // Tube Expansion
				  if (!bValSpeQSizing)
				  {
					  work.tubeMatID_US = work.tubeMatId;
					  work.tubeMatID_DS = work.tubeMatId;
				  }
				  aUp = work.selUpstreamValve.recId == 0 ? 1 : CalcValveOpeningFactor(sizeCase.inletPress, sizeCase.outletPress, sizeCase.atmPress, work.selUpstreamValve, work.tubeMatID_US);
				  if (work.isMonitorStation)
				  {
					  aDown = work.selDownstreamValve.recId == 0 ? 1 : CalcValveOpeningFactor(sizeCase.inletPress, sizeCase.outletPress, sizeCase.atmPress, work.selDownstreamValve, work.tubeMatID_DS);
				  }
				  work.OpeningFactor = work.isMonitorStation ? (aUp + aDown) / 2 : aUp;

				  if (bValSpeQSizing)
				  {
					  // For ValSpeQ use passed CaseData Recommended for the corresponding Case Number.  The Recommended from the
					  // Monitor Case Data is to be the worst case of CV or CG.  The pair of upstream and downstream valve from 
					  // ValSpeQ will be used to calculate forgaining CV or CG.
					  if ((work.selUpstreamValve.recId == 0) ||
						  (work.isMonitorStation && work.selDownstreamValve.recId == 0))
					  {
						  work.cv = sizeCase.calcCv;
						  work.cg = sizeCase.calcCg;
					  }
					  else
					  {
						  work.cv = work.effStationCv;
						  work.cg = work.effStationCg;
					  }
				  }
				  else
				  {
					  // For PFExpress use effective station CV or CG.
					  work.cv = work.effStationCv;
					  work.cg = work.effStationCg;
				  }

				  // Swage Factor (FP)
				  work.fp = eq(work.effStationCv, 0) ? 1 : CalcFp(work.effStationCv,
					  work.isMonitorStation ?
					  (GetSizeIdData(work.selUpstreamValve.valveSizeId).size_in + GetSizeIdData(work.selDownstreamValve.valveSizeId).size_in) / 2 :
					  GetSizeIdData(work.selUpstreamValve.valveSizeId).size_in);

				  // Calc for max flow for further noise calculations.
				  SizingInput sizeInput = BuildSizingInputStruct(sizeCase, CalcType.Flow, ValveType.Regulator);
				  // A Flow calculation using the station coefficient gives the most the station
				  // can pass at this case's pressures. The relief sizing and the liquid flow check
				  // use it later.
				  SizingOutput sizeOutput = SizeOneCase(sizeInput, ValveType.Regulator);
				  sizeCase.maxFlow = sizeOutput.flowRate;

				  //Recalc internal CgCv if P1 is in excess of PBV input
				  sizeInput = BuildSizingInputStruct(sizeCase, CalcType.CvCg, ValveType.Regulator);
				  // A CvCg calculation now gives the coefficient the case actually needs with the
				  // selected valve's c1, xt, opening factor and swage factor.
				  sizeOutput = SizeOneCase(sizeInput, ValveType.Regulator);
				  sizeCase.appCg = sizeOutput.cg;
				  sizeCase.appCv = sizeOutput.cv;
				  sizeCase.recCg = sizeOutput.recCg;
				  sizeCase.recCv = sizeOutput.recCv;

				  if (bValSpeQSizing)
				  {
					  sizeCase.dpp1Ratio = sizeOutput.dpp1Ratio;
					  sizeCase.flowType = sizeOutput.flowType;
					  sizeCase.supercompFactor = sizeOutput.supercompFactor;
				  }

				  sizeCase.tubeExpFactor = sizeOutput.tubeExpFactor;

				  // Calc FL.
				  work.selUpstreamValve.fl = GetFL(work.selUpstreamValve, sizeCase);
				  work.selUpstreamValve.fd = GetFd(work.selUpstreamValve, sizeCase);

				  if (work.isMonitorStation)
				  {
					  work.selDownstreamValve.fl = GetFL(work.selDownstreamValve, sizeCase);
					  work.selDownstreamValve.fd = GetFd(work.selDownstreamValve, sizeCase);
				  }
				  work.fl = work.selUpstreamValve.fl;
				  work.fd = work.selUpstreamValve.fd;

				  // Calc Normal Noise.
				  if (work.fluidData.fluidState == FluidState.Liquid ||
                      eq(work.fd, 0) ||
                      eq(work.fl, 0) ||
				      !NoiseInputsPresent() ||
                      (work.productFamily == CRegCalc.IxvavanProductFamily.Ixvavan &&
                      work.selUpstreamValve.valveSeries != ValveSeries.Flowgrid &&
                      work.selUpstreamValve.valveSeries != ValveSeries.FlowMax &&
                      work.selUpstreamValve.valveSeries != ValveSeries.FlowgridSlamShut &&
                      work.selUpstreamValve.valveSeries != ValveSeries.FlowgridNC))
				  {
                      sizeCase.noiseLevel = new TValue();
					  sizeCase.noiseLevelAt1m = new TValue();
					  sizeCase.noiseRegime = 0;
				  }
				  else
				  {
					  PipeData noisePipeData = work.outletPipeData;
					  NoiseCalcInput noiseInput = new NoiseCalcInput();
					  NoiseCalcOutput noiseOutput;

					  ValveData valveData = new ValveData();
					  ThrottlePlateStyle ts = default(ThrottlePlateStyle);
					  // The noise source is the worker valve. In a single station, or with the
					  // worker upstream, that is the upstream valve; in a monitor station it
					  // discharges into the interstage pipe. A downstream worker uses the
					  // downstream valve, its own throttle style and the outlet pipe.
					  if (work.isMonitorStation == false ||
						  (work.isMonitorStation == true && work.workerPosition == WorkerPosition.Upstream))
					  {
						  if (work.isMonitorStation)
							  noisePipeData = work.interstagePipeData;
						  valveData = work.selUpstreamValve;
						  ts = work.throtStyle;
					  }
					  else if (work.workerPosition == WorkerPosition.Downstream)
					  {
						  valveData = work.selDownstreamValve;
						  ts = work.dsThrotStyle;
						  work.fl = valveData.fl;
						  work.fd = valveData.fd;
					  }
					  if (valveData.valveSeries == ValveSeries.FlowgridNC)
						  noiseOutput = CalcNoiseLevelFlowgridNC(sizeCase, noisePipeData, ts, valveData, noiseInput);
					  else
					  {
						  noiseInput = BuildNoiseCalcInputStruct(sizeCase, noisePipeData, ts, valveData);
						  noiseOutput = CalcNoiseLevel(noiseInput);
					  }
					  sizeCase.noiseLevel = noiseOutput.noiseLevel;
					  sizeCase.noiseRegime = noiseOutput.regime;
					  sizeCase.noiseStatus = noiseOutput.status;

					  // Calc Noise at 1m.
					  TValue obsDist1m = new TValue();
					  obsDist1m.value = 1;
					  obsDist1m.uomId = (int)UOM.METER;
					  // Rerunning with the same input and only the distance set to 1 m gives a
					  // level that does not depend on the entered observer distance.
					  noiseInput.obsDistance = obsDist1m;
					  if (valveData.valveSeries == ValveSeries.FlowgridNC)
						  noiseOutput = CalcNoiseLevelFlowgridNC(sizeCase, noisePipeData, ts, valveData, noiseInput);
					  else
						  noiseOutput = CalcNoiseLevel(noiseInput);
					  sizeCase.noiseLevelAt1m = noiseOutput.noiseLevel;
				  }

				  // Calc Velocity.
				  if (VelInputsPresent())
				  {
					  // A monitor station takes the inlet size of the downstream valve. On the
					  // ValSpeQ path the id is first mapped into the internal id space.
					  int inletSizeIndex = work.isMonitorStation ? work.selDownstreamValve.inletSizeId : work.selUpstreamValve.inletSizeId;
					  if (bValSpeQSizing)
						  inletSizeIndex = VSIDToCVRID(inletSizeIndex, IDType.PipeSize);
					  TValue valueInlet = new TValue();
					  valueInlet.value = GetSizeIdData(inletSizeIndex).size_in;
					  valueInlet.uomId = (int)UOM.INCHINC;
					  if (work.fluidData.fluidState != FluidState.Liquid)
					  {
						  // A zero inlet size gives a velocity of 0 ft/s instead of dividing by
						  // zero.
						  sizeCase.velocity = (!eq(valueInlet.value, 0)) ? CalcGasVelocity(sizeCase.flowRate, sizeCase.outletPress, sizeCase.atmPress, valueInlet, sizeCase.density, work.fluidData.specGrav) : new TValue() { value = 0, uomId = (int)UOM.FTPERSEC };
					  }
					  else
					  {
						  sizeCase.velocity = (!eq(valueInlet.value, 0)) ? CalcLiqVelocity(sizeCase.flowRate, valueInlet.value, work.fluidData.specGrav) : new TValue() { value = 0, uomId = (int)UOM.FTPERSEC };
					  }
					  // The downstream pipe velocity uses the outlet pipe's inside diameter from
					  // the pipe table, or from the manual input on the ValSpeQ path.
					  sizeCase.downstreamPipeVelocity = (work.fluidData.fluidState != FluidState.Liquid) ? CalcGasVelocity(sizeCase.flowRate, sizeCase.outletPress, sizeCase.atmPress, work.outletPipeData.id, sizeCase.density, work.fluidData.specGrav)
						  : CalcLiqVelocity(sizeCase.flowRate, work.outletPipeData.id_in, work.fluidData.specGrav);
				  }

				  // Ixvavan interstage pressure.
				  if (work.productFamily == IxvavanProductFamily.Ixvavan &&
					  work.fluidData.fluidState != FluidState.Liquid &&
					  work.isMonitorStation &&
					  work.defaultInterstagePressFlag)
				  {
					  // Computed only for Ixvavan gas monitor stations when no interstage pressure
					  // was entered. It uses each valve's own c1 and Cg rather than the averaged
					  // values.
					  sizeCase.interstagePress = CalcInterstagePressure(
						  sizeCase.inletPress, sizeCase.outletPress, sizeCase.atmPress,
						  work.selUpstreamValve.c1, work.selUpstreamValve.cg, work.selDownstreamValve.c1, work.selDownstreamValve.cg,
						  sizeCase.flowType);
				  }

				  // Calc Percent Open.
				  if(work.productFamily == IxvavanProductFamily.Ixvavan && work.fluidData.fluidState != FluidState.Liquid)
				  {
					  // Applied over effective station coefficient, as a percentage. An applied Cg
					  // of 250 against a station Cg of 500 gives 50.
					  sizeCase.pctOpen = CalcPctOpen(sizeCase.appCg, work.effStationCg);
				  }
				  else
				  {
					  sizeCase.pctOpen = CalcPctOpen(sizeCase.appCv, work.effStationCv);
				  }

				  // Calc outlet temp.
				  sizeCase.outletTemp = CalcOutletTemp(sizeCase.inletTemp, sizeCase.inletPress, sizeCase.outletPress, sizeCase.atmPress);

				  if (bValSpeQSizing)
				  {
					  // Calc Recommended Diameter.
					  sizeCase.recDiamUS = CalcRecDiameter(work.fluidData.fluidState, sizeCase.outletPress, sizeCase.atmPress, sizeCase.flowRate, sizeCase.density, work.fluidData.specGrav);
					  if (work.isMonitorStation)
					  {
						  sizeCase.recDiamDS = sizeCase.recDiamUS;
					  }

					  if (work.hasRelief && work.selUpstreamValve.recId > 0 &&
						  (work.isMonitorStation ? (work.selDownstreamValve.recId > 0) : true))
					  {
						  // The relief pipe diameter is sized at 0 gauge outlet pressure and at
						  // the case's maxFlow. It is computed only when every required regulator
						  // has a catalog record.
						  sizeCase.recDiamRlf = CalcRecDiameter(work.fluidData.fluidState, new TValue() { value = 0, uomId = sizeCase.outletPress.uomId }, sizeCase.atmPress, sizeCase.maxFlow, sizeCase.density, work.fluidData.specGrav);
					  }
				  }

				  DoErrorChecks(sizeCase);
				  work.allCaseData[i] = sizeCase;
			  }
		  }

		  // Check tube material compatibility given calculated pressure drop at each case.
		  if (!bValSpeQSizing && work.productFamily == IxvavanProductFamily.Flexflo && work.tubeMatId > 0)
		  {
			  if (!CheckTubeClass(work.tubeMatId, work.selUpstreamValve.ratingClassId))
			  {
				  work.msgList.AddMessage(WARN_TUBE_MAT_NOT_REC_FOR_VALVE_CLASS);
				  // After an upstream failure the method returns, so a monitor station adds this
				  // warning once and the downstream valve is not checked.
				  return;
			  }

              //  Station type has already been determined at this point and we are no longer using the station role 
              //  on the selected valve data objects.
              if (work.isMonitorStation)
				  if (!CheckTubeClass(work.tubeMatId, work.selDownstreamValve.ratingClassId))
					  work.msgList.AddMessage(WARN_TUBE_MAT_NOT_REC_FOR_VALVE_CLASS);
		  }
	  }

	  /// <summary>
	  /// Returns true only when the outlet pipe size and schedule are set and the observer distance
	  /// is assigned and positive. A monitor station also needs the interstage pipe. For Ixvavan,
	  /// the worker valve needs a throttle style unless it is FlowMax, and a monitor station needs
	  /// a defined worker position.
	  /// </summary>
	  private bool NoiseInputsPresent()
	  {
		  bool bRet = true;
		  if (work.outletPipeData.sizeId == 0 ||
			  work.outletPipeData.scheduleId == 0 ||
              !work.noiseDistance.Assigned() ||
              lte(work.noiseDistance.value, 0) ||
			  (work.isMonitorStation && (work.interstagePipeData.sizeId == 0 ||
			  work.interstagePipeData.scheduleId == 0)))
		  {
			  bRet = false;
		  }
		  if (work.productFamily == IxvavanProductFamily.Ixvavan)
		  {
			  if (work.isMonitorStation &&
				  !InList((int)work.workerPosition, (int[])Enum.GetValues(typeof(WorkerPosition))))
			  {
				  bRet = false;
			  }
			  else
			  {
				  if (work.isMonitorStation == false ||
					  (work.isMonitorStation == true && work.workerPosition == WorkerPosition.Upstream))
				  {
					  if (work.selUpstreamValve.valveSeries != ValveSeries.FlowMax)
					  {
						  // Returns at once for an upstream worker. The downstream throttle style
						  // is then never checked.
						  return bRet && (work.throtStyle != default(ThrottlePlateStyle));
					  }
				  }
				  if (work.workerPosition == WorkerPosition.Downstream)
				  {
					  if (work.selDownstreamValve.valveSeries != ValveSeries.FlowMax)
					  {
						  bRet = bRet && (work.dsThrotStyle != default(ThrottlePlateStyle));
					  }
				  }
			  }
		  }

		  return bRet;
	  }

	  private bool VelInputsPresent()
	  {
		  // Velocity needs the outlet pipe size and schedule, and a velocity unit to report in.
		  return (work.outletPipeData.sizeId > 0 &&
				  work.outletPipeData.scheduleId > 0 &&
				  work.velUnits != UOM.None);
	  }

	  /// <summary>
	  /// The default ValveData has recId 0. In that case the station-level coefficients in work are
	  /// used rather than one valve's catalog values.
	  /// </summary>
	  private NoiseCalcInput BuildNoiseCalcInputStruct(SizingCase sizeCase, PipeData pipeData, ThrottlePlateStyle throtStyle, ValveData vdata = new ValveData())
	  {
		  NoiseCalcInput input = new NoiseCalcInput();

		  input.sizeCase = sizeCase;
		  if (vdata.recId == 0)
		  {
			  input.valveCg = work.effStationCg;
			  input.valveCv = work.effStationCv;
			  input.c1 = work.c1;
			  input.fl = work.fl;
			  input.fd = work.fd;
		  }
		  else
		  {
			  input.valveCg = vdata.cg;
			  input.valveCv = vdata.cv;
			  input.c1 = vdata.c1;
			  input.fl = vdata.fl;
			  input.fd = vdata.fd;
		  }
		  input.fluidData = work.fluidData;
		  input.outletPipeData = pipeData;
		  input.obsDistance = work.noiseDistance;
		  input.throtStyle = throtStyle;

		  return input;
	  }

	  /// <summary>
	  /// Reads FK for a fluid from the fluid table for the current mode. Returns 0 when there is no
	  /// row or the value is blank.
	  /// </summary>
	  private double GetFk(int fluidId)
	  {
		  double fk = 0;
		  string fluidTable = bValSpeQSizing ? "IXVAVAN_FLUID_M" : "FLUID_M";
		  string sql = "SELECT FK FROM " + fluidTable + " WHERE FLUID_ID = " + fluidId + ";";
		  DataTable dt = CalcCommon.CCalcCommon.GetDataTable(dataConn, sql);
		  if (dt.Rows.Count > 0)
		  {
			  fk = dt.Rows[0][0].ToString() == "" ? 0 : Convert.ToDouble(dt.Rows[0][0].ToString());
		  }
		  dt.Clear();
		  dt.Dispose();
		  return fk;
	  }

      /// <summary>
      /// Estimates a gas valve's noise level in dBA at the observer distance. Pressures are
      /// converted to psf and the outlet pipe sizes and distance to inches. The regime is chosen
      /// from the outlet pressure against characteristic pressures. From the regime come an
      /// acoustic efficiency and a peak frequency, and then the level from the internal sound
      /// power, the pipe-wall transmission loss with a ring-frequency correction, and a pipe
      /// correction. When no regime matches, the output keeps status 0, regime 0 and an unassigned
      /// level.
      /// </summary>
      private NoiseCalcOutput CalcNoiseLevel(NoiseCalcInput input)
      {
		  NoiseCalcOutput ret;
		  ret = new NoiseCalcOutput();
		  int regime = 0;
		  ret.status = 0;

		  double p1 = input.sizeCase.inletPress.ConvertTo(UOM.PSIA, input.sizeCase.atmPress).value * 144;    // psf
		  double p2 = input.sizeCase.outletPress.ConvertTo(UOM.PSIA, input.sizeCase.atmPress).value * 144;   // psf
		  double pal = input.sizeCase.atmPress.ConvertTo(UOM.PSIA).value * 144;                              // psf
		  double w = input.sizeCase.flowRate.ConvertTo(UOM.PPS, input.fluidData.specGrav, true).value;
		  double tk = input.sizeCase.inletTemp.ConvertTo(UOM.DegR).value;                                     // degrees R
		  double p1Psi = p1 / 144;
		  double p2Psi = p2 / 144;
		  double n = input.fluidData.molWt;
		  double k6 = input.fluidData.specHtRatio;
		  double d = input.outletPipeData.id.ConvertTo(UOM.INCH).value;
		  double tw = input.outletPipeData.wallThickness.ConvertTo(UOM.INCH).value;
		  double L = input.obsDistance.ConvertTo(UOM.INCH).value;
		  double fl = input.fl;
		  double fd = input.fd;
		  double wrm = n * p1 / (1545 * tk);
		  double t3 = tk - (p1Psi - p2Psi) / 15;
		  // Cv is preferred. For Cg-sized valves it is derived as appCg / c1, which is the same
		  // conversion CgToCv makes.
		  double cv = !eq(input.sizeCase.appCv, 0) ? input.sizeCase.appCv : input.sizeCase.appCg / input.c1;

		  // Characteristic pressures.
		  double pvc = p1 - (p1 - p2) / Math.Pow(fl, 2);
		  double pvcc = p1 * Math.Pow(2 / (k6 + 1), k6 / (k6 - 1));
		  double p2c = p1 - Math.Pow(fl, 2) * (p1 - pvcc);
		  double alpha = pvcc / p2c;
		  double p2b = p1 / alpha * Math.Pow(1 / k6, k6 / (k6 - 1));
		  double p2ce = p1 / (22 * alpha);

		  // The regimes are bands of p2, tested in order. Regime 1 is p2c ≤ p2 < p1, regime 2 is
		  // pvcc ≤ p2 < p2c, regime 3 is p2b ≤ p2 < pvcc, regime 4 is p2ce ≤ p2 < p2b, and regime
		  // 5 is 0 ≤ p2 < p2ce. An outlet at or above the inlet matches none of them.
		  if (gt(p1, p2) && gte(p2, p2c))
		  {
			  regime = 1;
		  }
		  else if (gt(p2c, p2) && gte(p2, pvcc))
		  {
			  regime = 2;
		  }
		  else if (gt(pvcc, p2) && gte(p2, p2b))
		  {
			  regime = 3;
		  }
		  else if (gt(p2b, p2) && gte(p2, p2ce))
		  {
			  regime = 4;
		  }
		  else if (gt(p2ce, p2) && gte(p2, 0))
		  {
			  regime = 5;
		  }

		  if (regime == 0)
			  return ret;

		  double dj = 0.015 * fd * Math.Sqrt(cv * fl);
		  double mj = Math.Sqrt(2 / (k6 - 1) * (Math.Pow(p1 / (alpha * p2), (k6 - 1) / k6) - 1));
		  double eta = 0;
		  double fpeak = 0;

		  if (regime == 1)
		  {
			  double tvc = tk * Math.Pow(pvc / p1, (k6 - 1) / k6);
			  double cvc = Math.Sqrt(k6 * 1545 * 32.17 * tvc / n);
			  double uvc = Math.Sqrt(64.34 * (k6 / (k6 - 1)) * (1 - Math.Pow(pvc / p1, (k6 - 1) / k6)) * (p1 / wrm));
			  double wm = w * Math.Pow(uvc, 2) / 64.34;
			  double mvc = uvc / cvc;
			  eta = 0.0001 * Math.Pow(mvc, 3.6) * wm * Math.Pow(fl, 2);
			  fpeak = 0.2 * uvc / dj;
		  }
		  else
		  {
			  double tvcc = 2 * tk / (k6 + 1);
			  double cvcc = Math.Sqrt(k6 * 1545 * 32.17 * tvcc / n);
			  double uvcc = Math.Sqrt(64.34 * (k6 / (k6 - 1)) * (1 - Math.Pow(pvcc / p1, (k6 - 1) / k6)) * (p1 / wrm));
			  double wmc = w * Math.Pow(uvcc, 2) / 64.34;

			  switch (regime)
			  {
				  case 2:
					  eta = 0.0001 * Math.Pow(mj, 6.6 * Math.Pow(fl, 2)) * wmc * ((p1 - p2) / (p1 - pvcc));
					  fpeak = 0.2 * mj * cvcc / dj;
					  break;
				  case 3:
					  eta = 0.0001 * Math.Pow(mj, 6.6 * Math.Pow(fl, 2)) * wmc;
					  fpeak = 0.2 * mj * cvcc / dj;
					  break;
				  case 4:
					  eta = 0.0001 * (Math.Pow(mj, 2) / 2) * Math.Pow(Math.Sqrt(2), 6.6 * Math.Pow(fl, 2)) * wmc;
					  fpeak = 0.35 * cvcc / (1.25 * dj * Math.Sqrt(Math.Pow(mj, 2) - 1));
					  break;
				  case 5:
					  // Regime 5 replaces the pressure-ratio term with a fixed ratio of 22, so the
					  // jet term no longer changes with p2.
					  mj = Math.Sqrt(2 / (k6 - 1) * (Math.Pow(22, (k6 - 1) / k6) - 1));
					  eta = 0.0001 * (Math.Pow(mj, 2) / 2) * Math.Pow(Math.Sqrt(2), 6.6 * Math.Pow(fl, 2)) * wmc;
					  fpeak = 0.35 * cvcc / (1.25 * dj * Math.Sqrt(Math.Pow(mj, 2) - 1));
					  break;
			  }
		  }

		  double rho2 = wrm * (p2 / p1);
		  double c2 = Math.Sqrt(k6 * 1545 * 32.17 * t3 / n);
		  double lwi = 10 * Math.Log10(5.7e10 * eta * rho2 * c2 / Math.Pow(d, 2));
		  double tl = 10 * Math.Log10(1.1e-7 * (Math.Pow(d, 3) / (L * Math.Pow(tw, 2))) * (1 / ((p2 / 14.7) + 1)) * (pal / 14.7));

		  // Ring frequency correction.
		  double fr = 16000 / (4 * Math.PI * d);
		  double freqCorr = 0;
		  if (lte(fpeak, fr))
		  {
			  freqCorr = 20 * Math.Log10(fr / fpeak);
		  }
		  else if (gt(fpeak, fr) && lte(fpeak, 4 * fr))
		  {
			  freqCorr = 13 * Math.Log10(fpeak / fr);
		  }
		  else if (gt(fpeak, 4 * fr))
		  {
			  freqCorr = 20 * Math.Log10(fpeak / (4 * fr)) + 7.8;
		  }
		  double tlCorr = tl - freqCorr;

		  // When 0.00015·p1·cv·fl / (d²·p2) exceeds 1, the log argument is negative and lg becomes
		  // NaN. The status is then set to -1 and no level is assigned.
		  double lg = 16 * Math.Log10(1 / (1 - (0.00015 * p1 * cv * fl) / (Math.Pow(d, 2) * p2)));
		  double lpi = 5 + lwi + tlCorr + lg;

		  if (Double.IsNaN(lg))
		  {
			  ret.status = -1;
		  }
		  else
			  ret.noiseLevel.Assign(lpi, UOM.DBA);
		  ret.regime = regime;

		  return ret;
	  }

	  /// <summary>
	  /// FL as a quadratic in the opening fraction, chosen by FL code "1" or "2". Any other code
	  /// gives 0, which makes CalcRegulatorApplicationResults skip noise. For example, code "1" at
	  /// 0.5 gives −0.0055 − 0.0676 + 1.0038 ≈ 0.931.
	  /// </summary>
	  private double CalcFL(string noiseCode, double percentOpen)
	  {
		  double fl = 0;

		  switch (noiseCode)
		  {
			  case "1":
				  fl = -0.022 * Math.Pow(percentOpen, 2) - 0.1352 * percentOpen + 1.0038;
				  break;
			  case "2":
				  fl = -0.1467 * Math.Pow(percentOpen, 2) - 0.0935 * percentOpen + 0.9914;
				  break;
		  }
		  return fl;
	  }

	  /// <summary>
	  /// Fd from a curve chosen by throttle-plate group and Fd code A–G. An unset style or an
	  /// unknown code gives 0. For example, drilled-hole code "B" at 0.5 gives 0.0045 − 0.017 +
	  /// 0.042 = 0.0295.
	  /// </summary>
	  private double CalcFd(string noiseCode, double percentOpen, ThrottlePlateStyle throtStyle)
	  {
		  double fd = 0;

		  switch (throtStyle)
		  {
			  case ThrottlePlateStyle.DrilledHole:
			  case ThrottlePlateStyle.SteppedDrilledHole:
				  switch (noiseCode)
				  {
					  case "A":
						  fd = 0.0085 * Math.Pow(percentOpen, -0.049);
						  break;
					  case "B":
						  fd = 0.018 * Math.Pow(percentOpen, 2) - 0.034 * percentOpen + 0.042;
						  break;
					  case "C":
						  fd = 0.05 * Math.Pow(percentOpen, 2) - 0.11 * percentOpen + 0.095;
						  break;
					  case "D":
						  fd = 0.063 * Math.Pow(percentOpen, 2) - 0.114 * percentOpen + 0.094;
						  break;
					  case "E":
						  fd = 0.082 * Math.Pow(percentOpen, 2) - 0.17 * percentOpen + 0.146;
						  break;
					  case "F":
						  fd = 0.0808 * Math.Pow(percentOpen, -0.3409);
						  break;
					  case "G":
						  fd = -0.77 * Math.Pow(percentOpen, 3) + 1.83 * Math.Pow(percentOpen, 2) - 1.4 * percentOpen + 0.45;
						  break;
				  }
				  break;
			  case ThrottlePlateStyle.Slotted:
			  case ThrottlePlateStyle.Standard:
			  case ThrottlePlateStyle.LFRX:
				  switch (noiseCode)
				  {
					  case "A":
						  fd = 0.0137 * Math.Pow(percentOpen, -0.0627);
						  break;
					  case "B":
						  fd = 0.025 * Math.Pow(percentOpen, 2) - 0.051 * percentOpen + 0.062;
						  break;
					  case "C":
						  fd = 0.043 * Math.Pow(percentOpen, 2) - 0.078 * percentOpen + 0.091;
						  break;
					  case "D":
						  fd = 0.02 * Math.Pow(percentOpen, 2) - 0.057 * percentOpen + 0.109;
						  break;
					  case "E":
						  fd = 0.084 * Math.Pow(percentOpen, 2) - 0.166 * percentOpen + 0.162;
						  break;
					  case "F":
						  fd = 0.035 * Math.Pow(percentOpen, 2) - 0.08 * percentOpen + 0.225;
						  break;
					  case "G":
						  fd = 0;
						  break;
				  }
				  break;
		  }
		  return fd;
	  }

	  /// <summary>
	  /// Ixvavan Flowgrid series derive FL from the opening fraction, which is the applied
	  /// coefficient over the valve's rated one (Cg first, Cv when Cg is 0). All other valves
	  /// return their catalog FL.
	  /// </summary>
	  private double GetFL(ValveData vdata, SizingCase sizeCase)
	  {
		  double fl = 0;
		  if (work.productFamily == IxvavanProductFamily.Ixvavan)
		  {
			  if (vdata.valveSeries == ValveSeries.Flowgrid || vdata.valveSeries == ValveSeries.FlowgridSlamShut || vdata.valveSeries == ValveSeries.FlowgridNC)
			  {
				  double percentOpen = 0;
				  if (!eq(sizeCase.appCg, 0))
					  percentOpen = sizeCase.appCg / vdata.cg;
				  else if (!eq(sizeCase.appCv, 0))
					  percentOpen = sizeCase.appCv / vdata.cv;
				  // A noise code shorter than two characters makes Substring throw
				  // ArgumentOutOfRangeException.
				  fl = CalcFL(GetFLCode(vdata.noiseCode), percentOpen);
			  }
			  else
				  fl = vdata.fl;
		  }
		  else
			  fl = vdata.fl;

		  return fl;
	  }

	  private double GetFd(ValveData vdata, SizingCase sizeCase)
	  {
		  double fd = 0;
		  if (work.productFamily == IxvavanProductFamily.Ixvavan)
		  {
			  if (vdata.valveSeries == ValveSeries.Flowgrid || vdata.valveSeries == ValveSeries.FlowgridSlamShut || vdata.valveSeries == ValveSeries.FlowgridNC)
			  {
				  double percentOpen = 0;
				  if (!eq(sizeCase.appCg, 0))
					  percentOpen = sizeCase.appCg / vdata.cg;
				  else if (!eq(sizeCase.appCv, 0))
					  percentOpen = sizeCase.appCv / vdata.cv;
				  // The curve uses work.throtStyle for every valve passed in.
				  fd = CalcFd(GetFdCode(vdata.noiseCode), percentOpen, work.throtStyle);
			  }
			  else
				  fd = vdata.fd;
		  }
		  else
			  fd = vdata.fd;

		  return fd;
	  }

	  /// <summary>
	  /// Velocity = 748·w / (d²·p), with w in MSCFH, d in inches and p as absolute outlet pressure
	  /// in psia. For example, 100 MSCFH through 4 in at 50 psia gives 748·100/(16·50) = 93.5 ft/s.
	  /// </summary>
	  private TValue CalcGasVelocity(TValue flowRate, TValue outletPress, TValue atmPress, TValue pipeID, Densities density, double specGrav)
	  {
		  TValue returnValue = new TValue();
		  double w = flowRate.ConvertTo(UOM.MSCFH, specGrav, true).value;
		  double p = outletPress.ConvertTo(UOM.PSIA, atmPress).value;
		  double d = pipeID.ConvertTo(UOM.INCHINC).value;
		  double velocityEq2 = 748 * w / (Math.Pow(d, 2) * p);   // fps
		  returnValue.Assign(velocityEq2, UOM.FTPERSEC);

		  return returnValue;
	  }

	  /// <summary>
	  /// Mass flow in lb/s times volume per pound, divided by the flow area in ft², gives ft/s.
	  /// specGrav × 62.305 is used as the weight density in lb/ft³. A non-positive density gives a
	  /// velocity of 0.
	  /// </summary>
	  private TValue CalcLiqVelocity(TValue flowRate, double diam_in, double specGrav)
	  {
		  TValue returnValue = new TValue();

		  double flowRatePps = flowRate.ConvertTo(UOM.PPS, specGrav, true).value;
		  TValue areaIn2 = new TValue() { value = Math.PI * Math.Pow(diam_in / 2, 2), uomId = (int)UOM.INCH_2 };
		  double areaFt2 = areaIn2.ConvertTo(UOM.FEET_2).value;
		  TValue specWeight = new TValue() { value = specGrav * 62.305, uomId = (int)UOM.PCF };
		  double milliCPs = lte(specWeight.value, 0) ? 0 : 1 / specWeight.value;
		  double velocityFps = flowRatePps * milliCPs / areaFt2;


		  returnValue.Assign(velocityFps, UOM.FTPERSEC);

		  return returnValue;
	  }

	  //----------------------------------

	  private void ProcessInput(ref SizingData sizeData)
	  {
		  //***********************
		  // Setup input data.
		  //***********************
		  work.sizingType = sizeData.sizingType;
		  // Copies settings and fills derived data. Ixvavan with a liquid fluid is rejected at
		  // once with an error and nothing further is set. Pipe and fluid records are completed
		  // from the database. Each case is then validated, and for valid cases the
		  // compressibility factors and the three densities are computed.
		  work.productFamily = sizeData.productFamily;
		  work.valveSeries = sizeData.valveSeries;

		  work.fluidData = sizeData.fluidData;
		  if (work.productFamily == IxvavanProductFamily.Ixvavan && work.fluidData.fluidState == FluidState.Liquid)
		  {
			  work.msgList.AddMessage(ERR_LIQ_SIZING_NA_FOR_IXVAVAN, true);
			  return;
		  }

		  work.workerPosition = sizeData.workerPosition;
		  work.tubeMatId = sizeData.tubeMatId;
		  work.tubeMatID_US = sizeData.tubeMatID_US;
		  work.tubeMatID_DS = sizeData.tubeMatID_DS;
		  work.tubeMatID_Relief = sizeData.tubeMatID_Relief;
		  // Loads the tube codes that the figure-number builders append. An unknown id leaves the
		  // codes null, which the builders turn into "_".
		  work.tubeMatInfo = GetTubeMatInfo(work.tubeMatId);
		  work.inletPipeData = sizeData.inletPipeData;
		  work.outletPipeData = sizeData.outletPipeData;
		  work.interstagePipeData = sizeData.interstagePipeData;
		  work.reliefPipeData = sizeData.reliefPipeData;
		  work.statType = sizeData.statType;
		  work.hasRelief = (work.statType == StationType.SingleWithRelief || work.statType == StationType.MonitorWithRelief);
		  work.isMonitorStation = (work.statType == StationType.Monitor || work.statType == StationType.MonitorWithRelief);
		  work.defaultInterstagePressFlag = sizeData.defaultInterstagePressFlag;
		  if (work.hasRelief)
		  {
			  if (bValSpeQSizing)
				  work.reliefProductFamily = sizeData.reliefProductFamily;
			  else
				  work.reliefProductFamily = work.productFamily;
		  }

		  // A zero swage factor means 1, and a zero capacity percent means 100, so that the later
		  // divisions are neutral.
		  work.fp = eq(sizeData.swageFactor, 0) ? 1 : sizeData.swageFactor;
		  work.capFactorPct = eq(sizeData.capFactorPct, 0) ? 100 : sizeData.capFactorPct;
		  work.reliefSafetyFactorPct = sizeData.reliefSafetyFactorPct;
		  work.reliefSetPressure = sizeData.reliefSetPressure;

		  GetFluidData(ref work.fluidData);
		  work.inletPipeData = GetPipeData(work.inletPipeData.sizeId, work.inletPipeData.scheduleId);
		  work.outletPipeData = GetPipeData(work.outletPipeData.sizeId, work.outletPipeData.scheduleId);
          work.interstagePipeData = GetPipeData(work.interstagePipeData.sizeId, work.interstagePipeData.scheduleId);
		  work.reliefPipeData = GetPipeData(work.reliefPipeData.sizeId, work.reliefPipeData.scheduleId);
		  work.noiseDistance = sizeData.noiseDistance;
		  work.throtStyle = sizeData.throtStyle;
		  work.dsThrotStyle = sizeData.dsThrotStyle;
		  work.velUnits = sizeData.velUnits;
		  // A new list is made so that changes to the cases do not reach the caller's list until
		  // ProcessOutput.
		  work.allCaseData = new ArrayList(sizeData.caseData);

		  //*****************************
		  // Setup currently selected valves.
		  //*****************************
		  if (sizeData.sizingType == SizingType.Update)
		  {
              work.selUpstreamValve = sizeData.selUpstreamValve;  //  Upstream

			  if (work.isMonitorStation)
			  {
                  work.selDownstreamValve = sizeData.selDownstreamValve;  //  Downstream
			  }
			  if (work.hasRelief)
			  {
                  work.selReliefValve = sizeData.selReliefValve;  //  Relief.
			  }
		  }

		  //**************************************
		  // Ensure that pressure case data is valid.
		  bool validCases = false;
		  for (int i = 0; i < work.allCaseData.Count; i++)
		  {
			  SizingCase sizeCase = (SizingCase)work.allCaseData[i];
			  work.currentCase = i + 1;  // Assume one pressure case in work.
			  // A case needs assigned values for inlet pressure (above zero), outlet pressure
			  // (zero or above), atmospheric pressure, inlet temperature and flow (above zero).
			  sizeCase.valid = (sizeCase.inletPress.Assigned() &&
				  gt(sizeCase.inletPress.value, 0) &&
				  sizeCase.outletPress.Assigned() &&
				  gte(sizeCase.outletPress.value, 0) &&
				  sizeCase.atmPress.Assigned() &&
				  sizeCase.inletTemp.Assigned() &&
				  sizeCase.flowRate.Assigned() &&
				  gt(sizeCase.flowRate.value, 0));

			  // Check Relief Set Pressure minimum here.
			  if (work.hasRelief)
			  {
				  if (sizeData.reliefSetPressure.Assigned() &&
					  gt(sizeData.reliefSetPressure.value, 0))
				  {
					  sizeCase.reliefSetPress = sizeData.reliefSetPressure;
				  }

				  sizeCase.valid = sizeCase.valid &&
					  sizeCase.reliefSetPress.Assigned() &&
					  gt(sizeCase.reliefSetPress.value, 0);
			  }

			  // Records whether any case passed the checks above, before the pressure-order checks
			  // below can clear valid.
			  if (validCases == false)
				  validCases = sizeCase.valid;

			  if (sizeCase.valid)
			  {

				  // Invalid pressure orders are warnings rather than errors: the case is dropped
				  // and the pass goes on with the others.
				  if (sizeCase.outletPress >= sizeCase.inletPress)
				  {
					  work.msgList.AddMessage(WARN_INLET_PRESS_MUST_BE_GREATER_THAN_OUTLET_PRESS, false, new string[] { work.currentCase.ToString() });
					  sizeCase.valid = false;
				  }
				  if (work.hasRelief && (sizeCase.inletPress.ConvertTo(UOM.PSIG, sizeCase.atmPress) <= sizeCase.reliefSetPress.ConvertTo(UOM.PSIG, sizeCase.atmPress)))
				  {
					  work.msgList.AddMessage(WARN_INLET_PRESS_MUST_BE_GREATER_THAN_SET_PRESS, false, new string[] { work.currentCase.ToString() });
					  sizeCase.valid = false;
				  }

				  if (work.fluidData.fluidState != FluidState.Liquid)
				  {

					  // Z at the case pressures and at the standard and normal pressures, used for
					  // the densities below. Liquids keep 0.
					  sizeCase.supercompFactor = CalcZ(sizeCase.inletPress, sizeCase.outletPress, sizeCase.atmPress, work.fluidData.fluidId);
					  sizeCase.compStd = CalcZ(work.pressStd, work.pressStd, sizeCase.atmPress, work.fluidData.fluidId);
					  sizeCase.compNorm = CalcZ(work.pressNorm, work.pressNorm, sizeCase.atmPress, work.fluidData.fluidId);
				  }

				  sizeCase.density.actual = CalcDensity(work.fluidData.fluidState, sizeCase.inletPress, sizeCase.atmPress, sizeCase.inletTemp, work.fluidData.molWt,
					  sizeCase.supercompFactor, work.fluidData.specGrav, UOM.PCF);
				  sizeCase.density.std = CalcDensity(work.fluidData.fluidState, work.pressStd, sizeCase.atmPress, work.tempStd, work.fluidData.molWt,
					  sizeCase.compStd, work.fluidData.specGrav, UOM.PCF);
				  sizeCase.density.norm = CalcDensity(work.fluidData.fluidState, work.pressNorm, sizeCase.atmPress, work.tempNorm, work.fluidData.molWt,
					  sizeCase.compNorm, work.fluidData.specGrav, UOM.PCF);
			  }
			  work.allCaseData[i] = sizeCase;
		  }

		  if (!validCases)
			  work.msgList.AddMessage(ERR_NO_VALID_INPUT_VALS, true);
	  }

	  /// <summary>
	  /// Writes results back to the caller. maxFlow is converted to the case's flow unit and
	  /// velocities to the requested unit. The effective coefficients are copied back. A
	  /// preliminary pass also returns the suitable lists and selections, and an update pass
	  /// returns only relief data when a relief search ran.
	  /// </summary>
	  private void ProcessOutput(ref SizingData sizeData)
	  {

		  // Empties the caller's original list object and then replaces it with a new list of the
		  // worked cases.
		  sizeData.caseData.Clear();
		  sizeData.caseData = new ArrayList(work.allCaseData);
		  for (int i = 0; i < sizeData.caseData.Count; i++)
		  {
			  SizingCase sizeCase = (SizingCase)sizeData.caseData[i];

			  sizeCase.maxFlow = sizeCase.maxFlow.ConvertTo(sizeCase.flowRate.uomId, sizeCase.density);
			  sizeCase.velocity = sizeCase.velocity.ConvertTo(sizeData.velUnits);
			  sizeCase.downstreamPipeVelocity = sizeCase.downstreamPipeVelocity.ConvertTo(sizeData.velUnits);
			  sizeData.caseData[i] = sizeCase;
		  }

		  // Pass back applied CgCv.
		  sizeData.effStationCg = work.effStationCg;
		  sizeData.effStationCv = work.effStationCv;

		  // Valve Data.
		  if (sizeData.sizingType == SizingType.Preliminary)
		  {
			  sizeData.suitableValves = new ArrayList(work.suitableValves);
			  sizeData.selUpstreamValve = work.selUpstreamValve;
			  sizeData.selUpstreamValveId = work.selUpstreamValveId;
			  if (work.isMonitorStation)
			  {
				  sizeData.selDownstreamValve = work.selDownstreamValve;
				  sizeData.selDownstreamValveId = work.selDownstreamValveId;
			  }
			  if (work.hasRelief && work.suitableReliefValves != null)
			  {
				  sizeData.suitableReliefValves = new ArrayList(work.suitableReliefValves);
				  sizeData.selReliefValve = work.selReliefValve;
				  sizeData.selReliefValveId = work.selReliefValveId;
			  }
		  }
		  else if (work.suitableReliefValves != null)
		  {
			  sizeData.suitableReliefValves = new ArrayList(work.suitableReliefValves);
			  sizeData.selReliefValve = work.selReliefValve;
			  sizeData.selReliefValveId = work.selReliefValveId;
		  }
	  }

	  /// <summary>
	  /// Sends the input to one of four equations by product family and fluid state. An unknown
	  /// family leaves a zero output. CvCg results are then adjusted: for regulators, recommended =
	  /// required / (capacity % / 100); for relief valves, the coefficient is raised by the safety
	  /// percent. For example, 80 % and Cg 400 give recCg 500, and 10 % raises 400 to 440.
	  /// </summary>
	  private SizingOutput SizeOneCase(SizingInput sizeInput, ValveType valveType)
	  {
		  SizingOutput sizeOutput = new SizingOutput();

		  // Ixvavan sizing
		  if (sizeInput.productFamily == IxvavanProductFamily.Ixvavan)
		  {
			  if (work.fluidData.fluidState == FluidState.Liquid)
			  {
				  sizeOutput = IxvavanLiqSizing(sizeInput);
			  }
			  else
			  {
				  sizeOutput = IxvavanGasSizing(sizeInput);
			  }
		  }
		  // Flexflo sizing
		  else if (sizeInput.productFamily == IxvavanProductFamily.Flexflo)
		  {
			  if (work.fluidData.fluidState == FluidState.Liquid)
			  {
				  sizeOutput = FlexFloLiqSizing(sizeInput);
			  }
			  else
			  {
				  sizeOutput = FlexFloGasSizing(sizeInput);
			  }
		  }

		  if (sizeInput.calcType == CalcType.CvCg)
		  {
			  // Adjust for capacity.
			  if (valveType == ValveType.Regulator)
			  {
				  double capFactor = work.capFactorPct / 100;
				  if (!eq(capFactor, 0))
				  {
					  sizeOutput.recCg = sizeOutput.cg / capFactor;
					  sizeOutput.recCv = sizeOutput.cv / capFactor;
				  }
			  }
			  else if (valveType == ValveType.Relief)
			  {
				  double safetyFactor = work.reliefSafetyFactorPct / 100;
				  if (!eq(safetyFactor, 0))
				  {
					  sizeOutput.cg *= 1 + safetyFactor;
					  sizeOutput.cv *= 1 + safetyFactor;
				  }
			  }
		  }

		  // Return sizing cv cg.
		  return work.msgList.HasErrors() ? default(SizingOutput) : sizeOutput;
	  }

	  /// <summary>
	  /// A regulator uses the case's inlet, outlet and flow. A relief valve uses the set pressure
	  /// as inlet, reliefOutletPress as outlet, and the case's maxFlow as flow. Valve coefficients
	  /// always come from the current work fields, so callers set those first.
	  /// </summary>
	  private SizingInput BuildSizingInputStruct(SizingCase sizeCase, CalcType calcType, ValveType valveType, double dp = 0)
	  {
		  SizingInput sizeInput = new SizingInput();

		  if (valveType == ValveType.Regulator)
		  {
			  sizeInput.productFamily = work.productFamily;
			  sizeInput.inletPress = sizeCase.inletPress;
			  sizeInput.outletPress = sizeCase.outletPress;
			  sizeInput.flowRate = sizeCase.flowRate;
		  }
		  else if (valveType == ValveType.Relief)
		  {
			  sizeInput.productFamily = work.reliefProductFamily;
			  sizeInput.inletPress = sizeCase.reliefSetPress;
			  sizeInput.outletPress = sizeCase.reliefOutletPress;
			  sizeInput.flowRate = sizeCase.maxFlow;
		  }
		  sizeInput.atmPress = sizeCase.atmPress;
		  sizeInput.inletTemp = sizeCase.inletTemp;
		  sizeInput.specGrav = work.fluidData.specGrav;
		  sizeInput.vaporPress = work.fluidData.vaporPress;
		  sizeInput.critPress = work.fluidData.critPress;
		  sizeInput.critTemp = work.fluidData.critTemp;
		  sizeInput.fk = work.fluidData.fk;
		  sizeInput.fluidId = work.fluidData.fluidId;
		  sizeInput.density = sizeCase.density;
		  sizeInput.capFactorPct = work.capFactorPct;
		  sizeInput.reliefSafetyFactorPct = work.reliefSafetyFactorPct;
		  sizeInput.swageFactor = work.fp;
		  sizeInput.c1 = work.c1;
		  sizeInput.xt = work.xt;
		  sizeInput.fl = work.fl;
		  sizeInput.cv = work.cv;
		  sizeInput.cg = work.cg;
		  sizeInput.OpeningFactor = work.OpeningFactor;
		  sizeInput.Compressibility = sizeCase.supercompFactor;
		  sizeInput.PressureDropOverride = dp;
		  sizeInput.calcType = calcType;

		  return sizeInput;
	  }

	  // Update case data.
	  private void SaveSizingOutputStruct(ref SizingCase sizeCase, SizingOutput output, CalcType calcType)
	  {
		  if (work.sizingType == SizingType.Preliminary)
		  {
			  sizeCase.recCg = output.recCg;
			  sizeCase.recCv = output.recCv;
		  }

		  sizeCase.supercompFactor = output.supercompFactor;
		  sizeCase.dpp1Ratio = output.dpp1Ratio;
		  sizeCase.flowType = output.flowType;
		  sizeCase.tubeExpFactor = output.tubeExpFactor;

		  if (calcType == CalcType.CvCg)
		  {
			  if (work.sizingType == SizingType.Preliminary)
			  {
				  sizeCase.calcCv = output.cv;
				  sizeCase.calcCg = output.cg;
			  }
			  else if (work.sizingType == SizingType.Update)
			  {
				  sizeCase.appCv = output.cv;
				  sizeCase.appCg = output.cg;
			  }
		  }
		  else if (calcType == CalcType.Flow)
		  {
			  sizeCase.maxFlow = output.flowRate;
		  }
	  }

	  #region Sizing Equations
	  /// <summary>
	  /// Ixvavan gas equation with flow in scfh and absolute pressures. Flow is critical when dp/p1
	  /// is 0.64 or more, with y = 1. Otherwise y = sin((3417/c1)·√(dp/p1)) in degrees. For
	  /// example, c1 = 35 and dp/p1 = 0.25 give sin(48.8°) ≈ 0.753. Cg = w / (p1·√(520/(SG·T1)) ·
	  /// y); the Flow mode inverts this.
	  /// </summary>
	  private SizingOutput IxvavanGasSizing(SizingInput input)
	  {
		  SizingOutput output = new SizingOutput();

		  double p1 = input.inletPress.ConvertTo(UOM.PSIA, input.atmPress).value;
		  double p2 = input.outletPress.ConvertTo(UOM.PSIA, input.atmPress).value;
		  double w = input.flowRate.ConvertTo(UOM.MSCFH, input.specGrav, true).value * 1000;   // scfh
		  double t1 = input.inletTemp.ConvertTo(UOM.DegR).value;
		  double specGrav = input.specGrav;
		  double c1 = input.c1;
		  double cg = input.cg;
		  double dp = 0;
		  double dpp1 = 0;
		  FlowType flowType = 0;

		  if (gt(input.PressureDropOverride, 0))
		  {
			  dp = (input.PressureDropOverride);
		  }
		  else
		  {
			  dp = (Math.Abs(p1 - p2));
		  }

		  dpp1 = dp / p1;
		  if (gte(dpp1, 0.64))
		  {
			  flowType = FlowType.Critical;
		  }
		  else
		  {
			  flowType = FlowType.Subcritical;
		  }

		  double y;
		  if (flowType == CRegCalc.FlowType.Critical)
		  {
			  y = 1;
		  }
		  else
		  {
			  y = Math.Sin((3417 / c1) * Math.Sqrt(dpp1) * (Math.PI / 180));
		  }

		  if (input.calcType == CalcType.CvCg)
		  {
			  cg = (w / p1 / (Math.Sqrt(520 / (specGrav * t1))) / y);
		  }
		  else if (input.calcType == CalcType.Flow)
		  {
			  w = (cg * p1 * (Math.Sqrt(520 / (specGrav * t1))) * y);
		  }


		  TValue flowRateVal;
		  flowRateVal = new TValue();
		  // The flow result is converted back to the caller's flow unit. The specific gravity is
		  // used for the conversion to mass or volume.
		  flowRateVal.value = w / 1000;
		  flowRateVal.uomId = (int)UOM.MSCFH;
		  output.flowRate = flowRateVal.ConvertTo(input.flowRate.uomId, input.specGrav, true);
		  output.cg = cg;
		  output.dpp1Ratio = dpp1;
		  output.flowType = flowType;
		  output.supercompFactor = input.Compressibility;

		  return output;
	  }

	  /// <summary>
	  /// Liquid equation: the effective drop is the smaller of the real drop and 0.8·(p1 − pv). For
	  /// example, p1 100, p2 20 and pv 10 psia cap the drop at 72 rather than 80. Cv = (gpm / fp) /
	  /// √(drop / SG).
	  /// </summary>
	  private SizingOutput IxvavanLiqSizing(SizingInput input)
	  {
		  SizingOutput output = new SizingOutput();

          //  Process inputs.
          double p1 = input.inletPress.ConvertTo(UOM.PSIA, input.atmPress).value;
          double p2 = input.outletPress.ConvertTo(UOM.PSIA, input.atmPress).value;
          double w = input.flowRate.ConvertTo(UOM.GPM, input.specGrav, true).value;
          double pv = input.vaporPress.ConvertTo(UOM.PSIA, input.atmPress).value;
          double specGrav = input.specGrav;
          double fp = input.swageFactor;
          double cv = input.cv;

          double dp = Math.Abs(p1 - p2);
          double idp = 0.8 * (p1 - pv);
          double dpp1 = dp / p1;

          if (lt(dp, idp))
              idp = dp;

          if (input.calcType == CalcType.CvCg)
          {
              cv = (w / fp) / (Math.Sqrt(idp / specGrav));
          }
          else if (input.calcType == CalcType.Flow)
          {
              w = (cv * fp * Math.Sqrt(idp / specGrav));
          }

          output.dpp1Ratio = dpp1;

          TValue flowRateVal;
          flowRateVal = new TValue();
          flowRateVal.value = w;
          flowRateVal.uomId = (int)UOM.GPM;
          output.flowRate = flowRateVal.ConvertTo(input.flowRate.uomId, input.specGrav, true);
          output.cv = cv;

		  return output;
	  }

	  /// <summary>
	  /// Flexflo gas equation. Flow is subcritical while dp/p1 &lt; xt·fk and critical otherwise.
	  /// Both forms divide by the tube opening factor a, and the subcritical form also divides by
	  /// the expansion coefficient. Z is passed through from the case.
	  /// </summary>
	  private SizingOutput FlexFloGasSizing(SizingInput input)
	  {
		  SizingOutput output = new SizingOutput();

		  double p1 = input.inletPress.ConvertTo(UOM.PSIA, input.atmPress).value;		// absolute	p1
		  double p2 = input.outletPress.ConvertTo(UOM.PSIA, input.atmPress).value;    // absolute p2 
		  double w = input.flowRate.ConvertTo(UOM.MSCFH, input.specGrav, true).value * 1000;   // scfh
		  double tk = input.inletTemp.ConvertTo(UOM.DegR).value;
		  double specGrav = input.specGrav;
		  double fk = input.fk;
		  double xt = input.xt;
		  double a = input.OpeningFactor;
		  double cv = input.cv;
		  double dp = 0;
		  double dpp1 = 0;
		  double z = 0;
		  double ei = 0;
		  FlowType flowType = 0;

		  dp = Math.Abs(p1 - p2);
		  dpp1 = dp / p1;
		  if (lt(dpp1, xt * fk))
		  {
			  flowType = FlowType.Subcritical;
		  }
		  else
		  {
			  flowType = FlowType.Critical;
		  }

		  z = input.Compressibility;
		  ei = CalcExpansionCoefficient(input.inletPress, input.outletPress, input.atmPress, xt, fk);

		  if (input.calcType == CalcType.CvCg)
		  {
			  if (flowType == FlowType.Subcritical)
			  {
				  cv = w / (1359 * p1 * a * ei) * Math.Sqrt((specGrav * z * p1 * tk) / dp);
			  }
			  else if (flowType == FlowType.Critical)
			  {
				  cv = (w / (907 * p1 * a)) * Math.Sqrt(specGrav * z * tk / (xt * fk));
			  }
		  }
		  else if (input.calcType == CalcType.Flow)
		  {
			  if (flowType == FlowType.Subcritical)
			  {
				  w = (cv * 1359 * p1 * a * ei) / Math.Sqrt((specGrav * z * p1 * tk) / dp);
			  }
			  else if (flowType == FlowType.Critical)
			  {
				  w = (cv * 907 * p1 * a) / Math.Sqrt(specGrav * z * tk / (xt * fk));
			  }
		  }

		  TValue flowRateVal;
		  flowRateVal = new TValue();
		  flowRateVal.value = w / 1000;
		  flowRateVal.uomId = (int)UOM.MSCFH;
		  output.flowRate = flowRateVal.ConvertTo(input.flowRate.uomId, input.specGrav, true);
		  output.cv = cv;
		  output.dpp1Ratio = dpp1;
		  output.supercompFactor = z;
		  output.flowType = flowType;
		  output.tubeExpFactor = a;

		  return output;
	  }

	  /// <summary>
	  /// Flexflo liquid equation. The drop is capped at fl²·(p1 − ff·pv), where ff comes from the
	  /// ratio of vapour to critical pressure. Cv = (gpm / a) / √(drop / SG).
	  /// </summary>
	  private SizingOutput FlexFloLiqSizing(SizingInput input)
	  {
		  SizingOutput output = new SizingOutput();

		  double p1 = input.inletPress.ConvertTo(UOM.PSIA, input.atmPress).value;
		  double p2 = input.outletPress.ConvertTo(UOM.PSIA, input.atmPress).value;
		  double w = input.flowRate.ConvertTo(UOM.GPM, input.specGrav, true).value;
		  double pa = input.atmPress.ConvertTo(UOM.PSIA).value;
		  double pv = input.vaporPress.ConvertTo(UOM.PSIA, input.atmPress).value;
		  double pc = input.critPress.ConvertTo(UOM.PSIA, input.atmPress).value;
		  double sg = input.specGrav;
		  double fl = input.fl;
		  double a = input.OpeningFactor;
		  double cv = input.cv;

		  double dp = 0;
		  double idp = 0;
		  double ff = 0;

		  ff = CalcFf(input.vaporPress, input.critPress, input.atmPress);

		  idp = Math.Pow(fl, 2) * (p1 - ff * pv);

		  dp = Math.Abs(p1 - p2);
		  double dpp1 = dp / p1;

		  if (lt(idp, dp))
			  dp = idp;

		  if (input.calcType == CalcType.CvCg)
			  cv = (w / a) / (Math.Sqrt(dp / sg));
		  else if (input.calcType == CalcType.Flow)
			  w = (cv * a * Math.Sqrt(dp / sg));

		  output.dpp1Ratio = dpp1;

		  TValue flowRateVal;
		  flowRateVal = new TValue();
		  flowRateVal.value = w;
		  flowRateVal.uomId = (int)UOM.GPM;
		  output.flowRate = flowRateVal.ConvertTo(input.flowRate.uomId, input.specGrav, true);
		  output.cv = cv;
		  output.tubeExpFactor = a;

		  return output;
	  }
	  #endregion


	  /// <summary>
	  /// Looks up the tube's pressure class and then the series-, size- and class-specific
	  /// coefficients of a fifth-degree polynomial in the pressure drop. Returns 1 when either
	  /// lookup finds no row. Below MIN_DP it gives 0, above MAX_DP it gives 1, and between them it
	  /// gives the polynomial value.
	  /// </summary>
	  private double CalcValveOpeningFactor(TValue inletPress, TValue outletPress, TValue atmPress, ValveData vdata, int tubeMaterialId)
	  {
		  double exparea = 1;

		  string tubeMatClassTable = bValSpeQSizing ? "IXVAVAN_TUBE_MATERIAL_PRESSURE_CLASS_L" : "TUBE_MATERIAL_PRESSURE_CLASS_L";
		  string tubSql = "SELECT PRESSURE_CLASS_ID FROM " + tubeMatClassTable + " WHERE TUBE_MATERIAL_ID = " + tubeMaterialId + ";";
		  DataTable dtTubeClassId = CalcCommon.CCalcCommon.GetDataTable(dataConn, tubSql);
		  if (dtTubeClassId.Rows.Count == 0)
		  {
			  dtTubeClassId.Dispose();
			  return exparea;
		  }

		  int tubeClassId = dtTubeClassId.Rows[0][0].ToString() == "" ? 0 : Convert.ToInt32(dtTubeClassId.Rows[0][0].ToString());
		  dtTubeClassId.Clear();
		  dtTubeClassId.Dispose();

		  string tubeExpTable = bValSpeQSizing ? "IXVAVAN_TUBE_EXPANSION_S" : "TUBE_EXPANSION_S";
		  string sql = "SELECT C1, C2, C3, C4, C5, C6, MIN_DP, MAX_DP FROM " + tubeExpTable +
				  " WHERE (VALVE_SERIES_ID = " + (int)vdata.valveSeries +
				  ") AND (VALVE_SIZE_ID = " + vdata.valveSizeId +
				  ") AND (TUBE_CLASS_ID = " + tubeClassId + ");";
		  DataTable dtCoeffs = CalcCommon.CCalcCommon.GetDataTable(dataConn, sql);
		  if (dtCoeffs.Rows.Count == 0)
		  {
			  dtCoeffs.Dispose();
			  return exparea;
		  }

		  double c1 = dtCoeffs.Rows[0][0].ToString() == "" ? 0 : Convert.ToDouble(dtCoeffs.Rows[0][0].ToString());
		  double c2 = dtCoeffs.Rows[0][1].ToString() == "" ? 0 : Convert.ToDouble(dtCoeffs.Rows[0][1].ToString());
		  double c3 = dtCoeffs.Rows[0][2].ToString() == "" ? 0 : Convert.ToDouble(dtCoeffs.Rows[0][2].ToString());
		  double c4 = dtCoeffs.Rows[0][3].ToString() == "" ? 0 : Convert.ToDouble(dtCoeffs.Rows[0][3].ToString());
		  double c5 = dtCoeffs.Rows[0][4].ToString() == "" ? 0 : Convert.ToDouble(dtCoeffs.Rows[0][4].ToString());
		  double c6 = dtCoeffs.Rows[0][5].ToString() == "" ? 0 : Convert.ToDouble(dtCoeffs.Rows[0][5].ToString());
		  double mindp = dtCoeffs.Rows[0][6].ToString() == "" ? 0 : Convert.ToDouble(dtCoeffs.Rows[0][6].ToString());
		  double maxdp = dtCoeffs.Rows[0][7].ToString() == "" ? 0 : Convert.ToDouble(dtCoeffs.Rows[0][7].ToString());
		  dtCoeffs.Clear();
		  dtCoeffs.Dispose();

		  double p1 = inletPress.ConvertTo(UOM.PSIA, atmPress).value;
		  double p2 = outletPress.ConvertTo(UOM.PSIA, atmPress).value;
		  double dp = Math.Abs(p1 - p2);

		  if (lt(dp, mindp))
			  exparea = 0;
		  else if (gt(dp, maxdp))
			  exparea = 1;
		  else
			  exparea = c1 * Math.Pow(dp, 5) + c2 * Math.Pow(dp, 4) + c3 * Math.Pow(dp, 3) +
				  c4 * Math.Pow(dp, 2) + c5 * dp + c6;

		  return exparea;
	  }

	  /// <summary>
	  /// Returns 1 when dp/p1 is below 0.2 and 0.6 when dp/p1 exceeds xt·fk. Otherwise it returns 1
	  /// − dp/(3·xt·fk·p1). For example, xt·fk = 0.5 and dp/p1 = 0.3 give 1 − 0.3/1.5 = 0.8.
	  /// </summary>
	  private double CalcExpansionCoefficient(TValue inletPress, TValue outletPress, TValue atmPress, double xt, double fk)
	  {
		  double fc = 0;
		  double p1 = inletPress.ConvertTo(UOM.PSIA, atmPress).value;
		  double p2 = outletPress.ConvertTo(UOM.PSIA, atmPress).value;
		  double dp = Math.Abs(p1 - p2);
		  double dpp1 = dp / p1;

		  if (lt(dpp1, 0.2))
			  fc = 1;
		  else if (lt((xt * fk), dpp1))
			  fc = 0.6;
		  else
			  fc = 1 - dp / (3 * xt * fk * p1);

		  return fc;
	  }

	  /// <summary>
	  /// Uses the valve size against the inlet and outlet pipe inside diameters. For example, a 2
	  /// in valve in 4 in pipes gives a sum of 0.84375, and with Cv 100 the factor is
	  /// (10000·0.84375/(890·16) + 1)^−0.5 ≈ 0.792.
	  /// </summary>
	  private double CalcFp(double cv, double valveSizeIn)
	  {
		  double a = valveSizeIn;
		  double d1 = work.inletPipeData.id_in;
		  double d2 = work.outletPipeData.id_in;
		  double r1 = 0.5 * Math.Pow(1 - Math.Pow(a / d1, 2), 2);
		  double r2 = Math.Pow(1 - Math.Pow(a / d2, 2), 2);
		  double r3 = 1 - Math.Pow(a / d1, 4);
		  double r4 = 1 - Math.Pow(a / d2, 4);
		  double r = r1 + r2 + r3 - r4;
		  return Math.Pow(Math.Pow(cv, 2) * r / (890 * (Math.Pow(a, 4))) + 1, -0.5);
	  }

	  /// <summary>
	  /// ff = 0.96 − 0.28·√(pv/pc). A pv/pc of 0.04 gives 0.904, and a zero critical pressure gives
	  /// 0.96.
	  /// </summary>
	  private double CalcFf(TValue vaporPress, TValue critPress, TValue atmPress)
	  {
		  double pv = vaporPress.ConvertTo(UOM.PSIA, atmPress).value;
		  double pc = critPress.ConvertTo(UOM.PSIA, atmPress).value;
		  double pr = !(eq(pc, 0)) ? pv / pc : 0.00;
		  return 0.96 - 0.28 * (Math.Sqrt(pr));
	  }

	  /// <summary>
	  /// Evaluates the fluid's fourth-degree polynomial at p3, which is the larger of p1/2 and p2.
	  /// For example, 200 and 50 psia give p3 = 100. Returns 0 when the fluid has no coefficient
	  /// row.
	  /// </summary>
	  private double CalcZ(TValue inletPress, TValue outletPress, TValue atmPress, int fluidId)
	  {
		  double Z = 0;
		  double p1 = inletPress.ConvertTo(UOM.PSIA, atmPress).value;		// absolute p1
		  double p2 = outletPress.ConvertTo(UOM.PSIA, atmPress).value;		// absolute p2
		  double p3 = p1 / 2;          // absolute p3
		  if (gt(p2, p3))
			  p3 = p2;
		  string suppTable = bValSpeQSizing ? "IXVAVAN_SUPERCOMP_FACTOR_S" : "SUPERCOMP_FACTOR_S";
		  string sql = "SELECT * FROM " + suppTable + " WHERE FLUID_ID = " + fluidId + ";";
		  DataTable dt = CalcCommon.CCalcCommon.GetDataTable(dataConn, sql);
		  if (dt.Rows.Count == 0)
			  return Z;

		  double coeff1 = Convert.ToDouble(dt.Rows[0]["COEFF_1"].ToString());
		  double coeff2 = Convert.ToDouble(dt.Rows[0]["COEFF_2"].ToString());
		  double coeff3 = Convert.ToDouble(dt.Rows[0]["COEFF_3"].ToString());
		  double coeff4 = Convert.ToDouble(dt.Rows[0]["COEFF_4"].ToString());
		  double coeff5 = Convert.ToDouble(dt.Rows[0]["COEFF_5"].ToString());
		  dt.Clear();
		  dt.Dispose();

		  Z = coeff1 * Math.Pow(p3, 4) + coeff2 * Math.Pow(p3, 3) + coeff3 * Math.Pow(p3, 2) + coeff4 * p3 + coeff5;
		  return Z;
	  }

	  /// <summary>
	  /// Fills only the fields the caller left zero or unassigned, so entered values win. fk is
	  /// always overwritten from the table. A missing fluid row leaves the struct unchanged.
	  /// </summary>
	  private void GetFluidData(ref FluidData fd)
	  {
		  string fluidTable = bValSpeQSizing ? "IXVAVAN_FLUID_M" : "FLUID_M";
		  string sql = "SELECT * FROM " + fluidTable + " WHERE FLUID_ID = " + fd.fluidId + ";";
		  DataTable dt = CalcCommon.CCalcCommon.GetDataTable(dataConn, sql);
		  if (dt.Rows.Count == 0)
			  return;

		  DataRow r = dt.Rows[0];
		  if (eq(fd.specGrav, 0))
			  fd.specGrav = Convert.ToDouble(r["SPECIFIC_GRAVITY"].ToString());
		  if (eq(fd.molWt, 0))
			  fd.molWt = r["MOLECULAR_WEIGHT"].ToString() == "" ? 0 : Convert.ToDouble(r["MOLECULAR_WEIGHT"].ToString());
		  if (eq(fd.specHtRatio, 0))
			  fd.specHtRatio = (r["SPECIFIC_HEAT_RATIO"].ToString() == "" ? 0 : Convert.ToDouble(r["SPECIFIC_HEAT_RATIO"].ToString()));
		  if (fd.vaporPress.value == 0 && r["VAPOR_PRESS_PSIA"].ToString() != "")
			  fd.vaporPress.Assign(Convert.ToDouble(r["VAPOR_PRESS_PSIA"].ToString()), UOM.PSIA);
		  if (fd.critPress.value == 0 && r["PRESS_CRIT_PSIA"].ToString() != "")
			  fd.critPress.Assign(Convert.ToDouble(r["PRESS_CRIT_PSIA"].ToString()), UOM.PSIA);
		  if (!fd.critTemp.Assigned() && r["TEMP_CRIT_DEGF"].ToString() != "")
			  fd.critTemp.Assign(Convert.ToDouble(r["TEMP_CRIT_DEGF"].ToString()), UOM.DegF);
		  fd.fk = (r["FK"].ToString() == "" ? 0 : Convert.ToDouble(r["FK"].ToString()));
		  dt.Clear();
		  dt.Dispose();
	  }

	  private string GetFdCode(string noiseCode)
	  {
		  return noiseCode.Substring(0, 1);
	  }
	  private string GetFLCode(string noiseCode)
	  {
		  return noiseCode.Substring(1, 1);
	  }

	  /// <summary>
	  /// Checks whether the largest relief coefficient over all cases, valid or not, fits a valve.
	  /// Cg is checked for Ixvavan gas and Cv otherwise, and a zero maximum always passes.
	  /// </summary>
	  private bool ReliefCgCvOK(ValveData vdata)
	  {
		  bool ok = true;

		  double maxCalcReliefCg = 0;
		  double maxCalcReliefCv = 0;
		  foreach (SizingCase sizeCase in work.allCaseData)
		  {
			  if (work.productFamily == IxvavanProductFamily.Ixvavan && work.fluidData.fluidState != FluidState.Liquid)
			  {
				  if (gt(sizeCase.calcReliefCg, maxCalcReliefCg))
					  maxCalcReliefCg = sizeCase.calcReliefCg;
			  }
			  else
			  {
				  if (gt(sizeCase.calcReliefCv, maxCalcReliefCv))
					  maxCalcReliefCv = sizeCase.calcReliefCv;
			  }
		  }

		  if (!eq(maxCalcReliefCg, 0) && gt(maxCalcReliefCg, vdata.cg))
			  ok = false;
		  else if (!eq(maxCalcReliefCv, 0) && gt(maxCalcReliefCv, vdata.cv))
			  ok = false;

		  return ok;
	  }

	  /// <summary>
	  /// Builds the figure number from parts: a five-digit prefix by percentCap, a rating letter, a
	  /// size digit, "A", the tube code and "N". An unmatched part adds nothing. For example, 50 %,
	  /// ANSI_300 and V4 with no tube code give "11558M4A_N".
	  /// </summary>
	  private string GetFigureNumberFlexfloModel900TE(ValveData vdata)
	  {
		  /////////////////////////////
		  // Series Code
		  /////////////////////////////
		  // Model 900/TE - Begin with 115
		  string returnString = "";

		  // Percent Open
		  switch (vdata.percentCap)
		  {
			  case 30:
				  returnString += "11574";
				  break;
			  case 50:
				  returnString += "11558";
				  break;
			  case 100:
				  returnString += "11559";
				  break;
		  }

		  // ANSI Rating
		  switch ((ANSIRatingClass)vdata.ratingClassId)
		  {
			  case ANSIRatingClass.ANSI_150:
				  returnString += "L";
				  break;
			  case ANSIRatingClass.ANSI_300:
				  returnString += "M";
				  break;
			  case ANSIRatingClass.ANSI_600:
				  returnString += "H";
				  break;
		  }

		  // Valve Size In
		  switch ((ValveSize)vdata.valveSizeId)
		  {
			  case ValveSize.V2:
				  returnString += "2";
				  break;
			  case ValveSize.V3:
				  returnString += "3";
				  break;
			  case ValveSize.V4:
				  returnString += "4";
				  break;
			  case ValveSize.V6:
				  returnString += "6";
				  break;
		  }

		  //Fixed digits
		  returnString += "A";

		  if (!bValSpeQSizing)
		  {
			  // Outside ValSpeQ the pass-wide tube material is used. ValSpeQ uses the material
			  // passed in for this valve.
			  string s = work.tubeMatInfo.tubeMatCode;


			  //Tube Material Code
			  if ((s == "") || (s == null))
				  returnString += "_";
			  else
				  returnString += s;
		  }
		  else
		  {
			  returnString += GetTubeMatCodeForValSpeQ(vdata.tubeMatId);
		  }

		  //fixed N
		  returnString += "N";

		  return returnString;
	  }

	  /// <summary>
	  /// Same layout as the 900/TE builder, with its own prefixes. Size V0_5 takes "S" in place of
	  /// the rating letter and "0" as its size digit, so 100 % at V0_5 with no tube code gives
	  /// "11544S0A_N".
	  /// </summary>
	  private string GetFigureNumberFlexfloModel83(ValveData vdata)
	  {
		  /////////////////////////////
		  // Series Code
		  /////////////////////////////
		  // model 83, fixed 115
		  string returnString = "";

		  // Percent Open
		  switch (vdata.percentCap)
		  {
			  case 30:
				  returnString += "11570";
				  break;
			  case 50:
				  returnString += "11550";
				  break;
			  case 100:
				  returnString += "11544";
				  break;
		  }

		  // ANSI Rating
		  if ((ValveSize)vdata.valveSizeId == ValveSize.V0_5)
			  returnString += "S";
		  else
		  {
			  switch ((ANSIRatingClass)vdata.ratingClassId)
			  {
				  case ANSIRatingClass.ANSI_150:
					  returnString += "L";
					  break;
				  case ANSIRatingClass.ANSI_300:
					  returnString += "M";
					  break;
				  case ANSIRatingClass.ANSI_600:
					  returnString += "H";
					  break;
			  }
		  }

		  // Valve Size In
		  switch ((ValveSize)vdata.valveSizeId)
		  {
			  case ValveSize.V0_5:
				  returnString += "0";
				  break;
			  case ValveSize.V1:
				  returnString += "1";
				  break;
			  case ValveSize.V2:
				  returnString += "2";
				  break;
			  case ValveSize.V3:
				  returnString += "3";
				  break;
			  case ValveSize.V4:
				  returnString += "4";
				  break;
			  case ValveSize.V6:
				  returnString += "6";
				  break;
		  }

		  //Fixed digits
		  returnString += "A";

		  //Tube Material Code
		  string s = work.tubeMatInfo.tubeMatCode;
		  if ((s == "") || (s == null))
			  returnString += "_";
		  else
			  returnString += s;

		  //fixed N
		  returnString += "N";

		  return returnString;
	  }

	  /// <summary>
	  /// The prefix depends on the size group and the rating. The body type adds two letters, N
	  /// then K or W then H. Then come the Model80 tube code and a suffix for the valve size. For
	  /// example, V6 at ANSI_150 in an NBody with no code gives "11564NK_-060".
	  /// </summary>
	  private string GetFigureNumberFlexfloModel80(ValveData vdata, int bodyTypeId)
	  {
		  /////////////////////////////
		  // Series Code
		  /////////////////////////////
		  string returnString = "";

		  // fist three digits
		  switch ((ValveSize)vdata.valveSizeId)
		  {
			  case ValveSize.V4:
			  case ValveSize.V6:
				  switch ((ANSIRatingClass)vdata.ratingClassId)
				  {
					  case ANSIRatingClass.ANSI_150:
						  returnString += "11564";
						  break;
					  case ANSIRatingClass.ANSI_300:
						  returnString += "11565";
						  break;
					  case ANSIRatingClass.ANSI_600:
						  returnString += "11356";
						  break;
				  }
				  break;
			  case ValveSize.V8:
			  case ValveSize.V10:
			  case ValveSize.V12:
				  switch ((ANSIRatingClass)vdata.ratingClassId)
				  {
					  case ANSIRatingClass.ANSI_150:
						  returnString += "11354";
						  break;
					  case ANSIRatingClass.ANSI_300:
						  returnString += "11351";
						  break;
					  case ANSIRatingClass.ANSI_600:
						  returnString += "11356";
						  break;
				  }
				  break;
		  }
		  //Body Type
		  switch ((BodyType)bodyTypeId)
		  {
			  case BodyType.NBody:
				  returnString += "N";
				  break;
			  case BodyType.WBody:
				  returnString += "W";
				  break;
		  }
		  // Port Type
		  switch ((BodyType)bodyTypeId)
		  {
			  case BodyType.NBody:
				  returnString += "K";
				  break;
			  case BodyType.WBody:
				  returnString += "H";
				  break;
		  }

		  //Tube Material Code
		  string s = work.tubeMatInfo.tubeMatCode_Model80;
		  if ((s == "") || (s == null))
			  returnString += "_";
		  else
			  returnString += s;

		  //pipe schedule code
		  switch ((ValveSize)vdata.valveSizeId)
		  {
			  case ValveSize.V4:
				  returnString += "-040";
				  break;
			  case ValveSize.V6:
				  returnString += "-060";
				  break;
			  case ValveSize.V8:
				  returnString += "-080";
				  break;
			  case ValveSize.V10:
				  returnString += "-100";
				  break;
			  case ValveSize.V12:
				  returnString += "-120";
				  break;
		  }

		  return returnString;
	  }

	  /// <summary>
	  /// An unknown id returns a struct whose tubeMatId is 0 and whose codes are null.
	  /// </summary>
	  private TubeMatInfo GetTubeMatInfo(int tubeMatId)
	  {
		  TubeMatInfo ret = new TubeMatInfo();
		  string tubeMatTable = bValSpeQSizing ? "IXVAVAN_TUBE_MATERIAL_M" : "TUBE_MATERIAL_M";
		  string sql = "SELECT * FROM " + tubeMatTable + " WHERE TUBE_MATERIAL_ID = " + tubeMatId + ";";
		  DataTable dt = CalcCommon.CCalcCommon.GetDataTable(dataConn, sql);
		  if (dt.Rows.Count > 0)
		  {
			  ret.tubeMatId = tubeMatId;
			  ret.tubeMatRef = dt.Rows[0]["TUBE_MATERIAL_REF"].ToString();  // TEFZEL_XXXX
			  ret.tubeMatCode = dt.Rows[0]["MATERIAL_CODE"].ToString();        // Tefzel
			  ret.tubeMatCode_Model80 = dt.Rows[0]["MATERIAL_CODE_MODEL80"].ToString();     // T
		  }
		  dt.Clear();
		  dt.Dispose();
		  return ret;
	  }

	  /// <summary>
	  /// Interstage pressure of two series valves, from r = (term1/term2)², where each term is
	  /// ln(3417/c1)·Cg·1.29. Critical flow gives 3r·p1/(1 + 3r): equal valves give r = 1 and 75
	  /// psia from 100 psia. Subcritical flow takes the positive root of r·x² − (r·p1 − p2)·x − p2²
	  /// = 0. The result is converted to the inlet pressure's unit.
	  /// </summary>
	  private TValue CalcInterstagePressure(TValue inletPress, TValue outletPress, TValue atmPress, double r1c1, double r1cg, double r2c1, double r2cg, FlowType flowType)
	  {
		  TValue iPress = new TValue();
		  double p1 = inletPress.ConvertTo(UOM.PSIA, atmPress).value;
		  double p2 = outletPress.ConvertTo(UOM.PSIA, atmPress).value;
		  double ipres = 0.0;
		  double term1 = Math.Log(3417 / r1c1) * r1cg * 1.29;
		  double term2 = Math.Log(3417 / r2c1) * r2cg * 1.29;

		  double term3 = 0;
		  double term4 = 0;
		  double term5 = 0;
		  if (flowType == FlowType.Critical)
		  {
			  double term6 = 3 * Math.Pow(term1 / term2, 2) * p1;
			  term5 = 1 + 3 * Math.Pow(term1 / term2, 2);
			  ipres = term6 / term5;
		  }
		  else
		  {
			  double term7 = Math.Pow(term1 / term2, 2) * p1 - p2;
			  term3 = Math.Pow(term7, 2);
			  term4 = 4 * Math.Pow(term1 / term2, 2) * Math.Pow(p2, 2);
			  ipres = (term7 + Math.Sqrt(term3 + term4)) / (2 * Math.Pow(term1 / term2, 2));
		  }

		  iPress.Assign(ipres, UOM.PSIA);
		  iPress = iPress.ConvertTo(inletPress.uomId, atmPress);
		  return iPress;
	  }

	  private double CalcPctOpen(double appCgCv, double valveCgCv)
	  {
		  if (!eq(valveCgCv, 0))
			  return ((appCgCv / valveCgCv) * 100);
		  else
			  return 0;
	  }

	  /// <summary>
	  /// Subtracts one degree F for every 15 psi of drop. For example, 60 °F with a drop from 115
	  /// to 15 psia gives 60 − 100/15 ≈ 53.3 °F, returned in the inlet temperature's unit.
	  /// </summary>
	  private TValue CalcOutletTemp(TValue inletTemp, TValue inletPress, TValue outletPress, TValue atmPress)
	  {
		  TValue outletTemp = new TValue();
		  double t1 = inletTemp.ConvertTo(UOM.DegF).value;
		  double p1 = inletPress.ConvertTo(UOM.PSIA, atmPress).value;
		  double p2 = outletPress.ConvertTo(UOM.PSIA, atmPress).value;
		  double tout_f = t1 - ((p1 - p2) / 15.0);
		  outletTemp.Assign(tout_f, UOM.DegF);
		  outletTemp = outletTemp.ConvertTo(inletTemp.uomId);
		  return outletTemp;
	  }

	  /// <summary>
	  /// A zero c1 gives 0 rather than infinity. For example, Cg 700 with c1 35 gives Cv 20.
	  /// </summary>
	  private double CgToCv(double cg, double c1)
	  {
		  return eq(c1, 0) ? 0 : cg / c1;
	  }

	  private double CvToCg(double cv, double c1)
	  {
		  return cv * c1;
	  }

	  private bool CheckANSIRating(double pressIn, double tempIn, int ratingId, int bodyMatId)
	  {
		  TValue p = new TValue() { value = pressIn, uomId = (int)UOM.PSIG };
		  TValue t = new TValue() { value = tempIn, uomId = (int)UOM.DegF };
		  ANSIRatingClass ratingClass = (ANSIRatingClass)ratingId;
		  return IsANSIRatingClassOK(ratingClass, bodyMatId, p, t);
	  }

	  /// <summary>
	  /// Adds per-case warnings, each tagged with the case number. Warnings cover noise status,
	  /// icing below 32 °F at the outlet, applied or recommended coefficients above the station's,
	  /// excess pressure drop, tube temperature and drop limits, velocities above 1000 ft/s, liquid
	  /// maximum flow and maximum inlet pressure. For each valve limit the downstream valve is
	  /// checked only when the upstream one did not already warn.
	  /// </summary>
	  private void DoErrorChecks(SizingCase sizeCase)
	  {
		  string[] s = new string[] { work.currentCase.ToString() };

		  if (sizeCase.noiseStatus == -1)
		  {
			  work.msgList.AddMessage(WARN_MACH_NUMBER_EXCEEDED, false, s);
		  }

		  // Possible Valve Icing.
		  if (lt(sizeCase.outletTemp.ConvertTo(UOM.DegF).value, 32))
		  {
			  work.msgList.AddMessage(WARN_POSSIBLE_VALVE_ICING, false, s);
		  }

		  // Station Cg Cv.
		  if (!CheckCgCv(sizeCase.appCg, work.effStationCg, sizeCase.appCv, work.effStationCv))
		  {
			  work.msgList.AddMessage(WARN_CALC_CV_EXCEEDS_STATION_CV, false, s);
		  }
		  if (!CheckCgCv(sizeCase.recCg, work.effStationCg, sizeCase.recCv, work.effStationCv))
		  {
			  work.msgList.AddMessage(WARN_STATION_CV_LESS_THAN_REC_CV, false, s);
		  }

		  // Pressure drop check.
		  TValue valveDp;
		  // The difference of two pressures is turned into a differential unit before conversion,
		  // so no atmospheric offset is applied to it.
		  valveDp = sizeCase.inletPress - sizeCase.outletPress;
		  valveDp.value = Math.Abs(valveDp.value);
		  valveDp.uomId = (int)GetGenericPressureUOM((UOM)valveDp.uomId);
		  valveDp = valveDp.ConvertTo(UOM.PSID);
		  if (!eq(work.selUpstreamValve.maxDPPsi, 0) &&
			  gt(valveDp.value, work.selUpstreamValve.maxDPPsi))
		  {
			  work.msgList.AddMessage(WARN_DP_EXCEEDS_MAX_VALVE_DP, false, s);
		  }
		  else if (work.isMonitorStation && !eq(work.selDownstreamValve.maxDPPsi, 0) &&
				gt(valveDp.value, work.selDownstreamValve.maxDPPsi))
		  {
			  work.msgList.AddMessage(WARN_DP_EXCEEDS_MAX_VALVE_DP, false, s);
		  }

		  // Tube temp and pressure drop.
		  double inletTempf = sizeCase.inletTemp.ConvertTo(UOM.DegF).value;
		  if (work.productFamily == IxvavanProductFamily.Flexflo && work.tubeMatId > 0)
		  {
			  bool fOK = true;
			  bool dpOK = true;

			  // ValSpeQ carries a tube material for each valve, so every material present must
			  // pass. Otherwise the one pass-wide material is checked.
			  if (!bValSpeQSizing)
			  {
				  fOK = CheckTubeTemp(work.tubeMatId, inletTempf);
				  dpOK = CheckTubeDP(work.tubeMatId, valveDp.value);
			  }
			  else
			  {
				  fOK = CheckTubeTemp(work.tubeMatID_US, inletTempf);
				  dpOK = CheckTubeDP(work.tubeMatID_US, valveDp.value);
				  if (work.isMonitorStation)
				  {
					  fOK = fOK && CheckTubeTemp(work.tubeMatID_DS, inletTempf);
					  dpOK = dpOK && CheckTubeDP(work.tubeMatID_DS, valveDp.value);
				  }
				  if (work.hasRelief)
				  {
					  fOK = fOK && CheckTubeTemp(work.tubeMatID_Relief, inletTempf);
					  dpOK = dpOK && CheckTubeDP(work.tubeMatID_Relief, valveDp.value);
				  }
			  }

			  if (!fOK)
				  work.msgList.AddMessage(WARN_TEMP_OUTSIDE_TUBE_RANGE, false, s);
			  if (!dpOK)
				  work.msgList.AddMessage(WARN_DP_EXCEEDS_MAX_TUBE_DP, false, s);
		  }

		  // Velocity check.
		  if (gt(sizeCase.velocity.ConvertTo(UOM.FTPERSEC).value, 1000))
			  work.msgList.AddMessage(WARN_OUTLET_VELOCITY_TOO_HIGH, false, s);
		  if (gt(sizeCase.downstreamPipeVelocity.ConvertTo(UOM.FTPERSEC).value, 1000))
			  work.msgList.AddMessage(WARN_DOWNSTREAM_VELOCITY_TOO_HIGH, false, s);

		  if (work.fluidData.fluidState == FluidState.Liquid)
		  {
			  if (!eq(work.selUpstreamValve.maxQ.value, 0) &&
				  gt(sizeCase.maxFlow.ConvertTo(UOM.GPM, sizeCase.density).value, work.selUpstreamValve.maxQ.value))
			  {
				  work.msgList.AddMessage(WARN_MAX_FLOW_EXCEEDED, false, s);
			  }
			  else if (work.isMonitorStation && !eq(work.selDownstreamValve.maxQ.value, 0) &&
				gt(sizeCase.maxFlow.ConvertTo(UOM.GPM, sizeCase.density).value, work.selDownstreamValve.maxQ.value))
			  {
				  work.msgList.AddMessage(WARN_MAX_FLOW_EXCEEDED, false, s);
			  }
		  }

		  if (!eq(work.selUpstreamValve.maxP1.value, 0) &&
			  gt(sizeCase.inletPress.ConvertTo(UOM.PSIG, sizeCase.atmPress).value, work.selUpstreamValve.maxP1.value))
		  {
			  work.msgList.AddMessage(WARN_MAX_P1_EXCEEDED, false, s);
		  }
		  else if (work.isMonitorStation && !eq(work.selDownstreamValve.maxP1.value, 0) &&
			  gt(sizeCase.inletPress.ConvertTo(UOM.PSIG, sizeCase.atmPress).value, work.selDownstreamValve.maxP1.value))
		  {
			  work.msgList.AddMessage(WARN_MAX_P1_EXCEEDED, false, s);
		  }
	  }

	  /// <summary>
	  /// Per-case checks for the chosen relief valve: the required coefficient against the valve's,
	  /// the drop from set to outlet pressure in gauge units against the valve's limit, and for
	  /// Flexflo the drop against the tube's MAX_DP_PSI.
	  /// </summary>
	  private void DoReliefErrorChecks(SizingCase sizeCase)
	  {
		  string[] s = new string[] { work.currentCase.ToString() };

		  // Relief cg cv.
		  if (!CheckCgCv(sizeCase.calcReliefCg, work.selReliefValve.cg, sizeCase.calcReliefCv, work.selReliefValve.cv))
		  {
			  work.msgList.AddMessage(WARN_CALC_RELIEF_CV_EXCEEDS_SEL_RELIEF_CV, false, s);
		  }

		  // Pressure drop check.
		  TValue valveDp;
		  valveDp = sizeCase.reliefSetPress.ConvertTo(UOM.PSIG, sizeCase.atmPress) - sizeCase.reliefOutletPress.ConvertTo(UOM.PSIG, sizeCase.atmPress);
		  valveDp.value = Math.Abs(valveDp.value);
		  valveDp.uomId = (int)GetGenericPressureUOM((UOM)valveDp.uomId);

		  if (!eq(work.selReliefValve.maxDPPsi, 0) &&
			  gt(valveDp.value, work.selReliefValve.maxDPPsi))
		  {
			  work.msgList.AddMessage(WARN_DP_EXCEEDS_MAX_RELIEF_DP, false, s);
		  }

		  if (work.productFamily == IxvavanProductFamily.Flexflo)
		  {
			  DataRow[] rs = work.dtTubeData.Select("TUBE_MATERIAL_ID = " + work.tubeMatId);
			  double maxDP = (rs.Length == 0 || rs[0]["MAX_DP_PSI"].ToString() == "" ? 0 : Convert.ToDouble(rs[0]["MAX_DP_PSI"].ToString()));
			  if (!eq(maxDP, 0) && gt(valveDp.value, maxDP))
			  {
				  work.msgList.AddMessage(WARN_RELIEF_DP_EXCEEDS_MAX_TUBE_DP, false, s);
			  }
		  }
	  }

	  /// <summary>
	  /// Ixvavan gas compares Cg and every other combination compares Cv. The check passes when the
	  /// first value is at or below the second.
	  /// </summary>
	  private bool CheckCgCv(double appCg, double effStationCg, double appCv, double effStationCv)
	  {
		  if (work.productFamily == IxvavanProductFamily.Ixvavan && work.fluidData.fluidState != FluidState.Liquid)
		  {
			  return lte(appCg, effStationCg);
		  }
		  else
		  {
			  return lte(appCv, effStationCv);
		  }
	  }

	  /// <summary>
	  /// Passes when the valve's rating class compares at or below the tube's MAX_RATING_ID. A
	  /// missing row or a blank value gives 0 as the maximum.
	  /// </summary>
	  private bool CheckTubeClass(int tubeMatId, int ratingClassId)
	  {
		  DataRow[] rs = work.dtTubeData.Select("TUBE_MATERIAL_ID = " + tubeMatId);
		  int maxRatingClass = (rs.Length == 0 || rs[0]["MAX_RATING_ID"].ToString() == "" ? 0 : Convert.ToInt32(rs[0]["MAX_RATING_ID"].ToString()));
		  return (CompareANSIRatingClasses((ANSIRatingClass)ratingClassId, (ANSIRatingClass)maxRatingClass) < 1);
	  }

	  /// <summary>
	  /// Disposes the cached tube table and the pipe and size tables held by the base class.
	  /// </summary>
	  private void CleanUpDataTables()
	  {
		  if (work.dtTubeData != null)
		  {
			  work.dtTubeData.Clear();
			  work.dtTubeData.Dispose();
		  }

		  if (dtPipeData != null)
		  {
			  dtPipeData.Clear();
			  dtPipeData.Dispose();
		  }

		  if (dtSizeIdData != null)
		  {
			  dtSizeIdData.Clear();
			  dtSizeIdData.Dispose();
		  }
	  }

	  /// <summary>
	  /// Maps the caller's ids to internal ones and builds an Update-type SizingData with one case.
	  /// Pipe data comes from the tables, and then the entered OD and wall replace the stored
	  /// dimensions. Valves are loaded by record id, and units are taken from the caller.
	  /// </summary>
	  private SizingData ProcessValSpeQInput(ValSpeQIxvavanSizingData vsdata)
	  {
		  GetFieldData(vsdata);

		  SizingData sizeData = new SizingData();
		  sizeData.caseData = new ArrayList();

		  sizeData.sizingType = SizingType.Update;
		  sizeData.valveSeries = 0;
		  sizeData.statType = (StationType)VSIDToCVRID(vsdata.iStationTypeID, IDType.StatType);
		  sizeData.productFamily = (IxvavanProductFamily)VSIDToCVRID(vsdata.iProductFamilyID, IDType.ProdFamily);
		  sizeData.reliefProductFamily = sizeData.productFamily;
		  sizeData.workerPosition = (WorkerPosition)vsdata.iWorkerPosition;
		  sizeData.capFactorPct = vsdata.dCapacityFactor;
		  sizeData.reliefSafetyFactorPct = vsdata.dReliefSafetyFactor;
		  sizeData.throtStyle = (ThrottlePlateStyle)VSIDToCVRID(vsdata.iUpstreamThrottlePlateStyleID, IDType.ThrotStyle);
		  sizeData.dsThrotStyle = (ThrottlePlateStyle)VSIDToCVRID(vsdata.iDownstreamThrottlePlateStyleID, IDType.ThrotStyle);
		  sizeData.noiseDistance.Assign(vsdata.dDistanceToObserver, VSIDToCVRID(vsdata.iDistanceUOM, IDType.UOM));
		  sizeData.inletPipeData.sizeId = VSIDToCVRID(vsdata.iInletPipeSizeID, IDType.PipeSize);
		  sizeData.inletPipeData.scheduleId = VSIDToCVRID(vsdata.iInletPipeScheduleID, IDType.PipeSchedule);
		  sizeData.outletPipeData.sizeId = VSIDToCVRID(vsdata.iOutletPipeSizeID, IDType.PipeSize);
		  sizeData.outletPipeData.scheduleId = VSIDToCVRID(vsdata.iOutletPipeScheduleID, IDType.PipeSchedule);
		  sizeData.interstagePipeData.sizeId = VSIDToCVRID(vsdata.iInterStagePipeSizeID, IDType.PipeSize);
		  sizeData.interstagePipeData.scheduleId = VSIDToCVRID(vsdata.iInterStagePipeScheduleID, IDType.PipeSchedule);
		  sizeData.reliefPipeData.sizeId = VSIDToCVRID(vsdata.iReliefPipeSizeID, IDType.PipeSize);
		  sizeData.reliefPipeData.scheduleId = VSIDToCVRID(vsdata.iReliefPipeScheduleID, IDType.PipeSchedule);
		  sizeData.lengthUnits = (UOM)VSIDToCVRID(vsdata.iPipeValveSizeUOM, IDType.UOM);

		  // Get initial Dn, sch, size, id data.
		  sizeData.inletPipeData = GetPipeData(sizeData.inletPipeData.sizeId, sizeData.inletPipeData.scheduleId);
		  sizeData.outletPipeData = GetPipeData(sizeData.outletPipeData.sizeId, sizeData.outletPipeData.scheduleId);
		  sizeData.interstagePipeData = GetPipeData(sizeData.interstagePipeData.sizeId, sizeData.interstagePipeData.scheduleId);
		  sizeData.reliefPipeData = GetPipeData(sizeData.reliefPipeData.sizeId, sizeData.reliefPipeData.scheduleId);

		  // Update pipe data struct with manual input and passed UOMs.
		  sizeData.inletPipeData.size = sizeData.inletPipeData.size.ConvertTo(sizeData.lengthUnits);
		  sizeData.inletPipeData.od.Assign(vsdata.dInletPipeOD, sizeData.lengthUnits);
		  sizeData.inletPipeData.wallThickness.Assign(vsdata.dInletPipeWall, sizeData.lengthUnits);
		  // The inside diameter is OD − 2·wall in the caller's length unit. For example, 4.5 and
		  // 0.237 give 4.026.
		  sizeData.inletPipeData.id.Assign(vsdata.dInletPipeOD - vsdata.dInletPipeWall * 2, sizeData.lengthUnits);

		  sizeData.outletPipeData.size = sizeData.outletPipeData.size.ConvertTo(sizeData.lengthUnits);
		  sizeData.outletPipeData.od.Assign(vsdata.dOutletPipeOD, sizeData.lengthUnits);
		  sizeData.outletPipeData.wallThickness.Assign(vsdata.dOutletPipeWall, sizeData.lengthUnits);
		  sizeData.outletPipeData.id.Assign(vsdata.dOutletPipeOD - vsdata.dOutletPipeWall * 2, sizeData.lengthUnits);

		  sizeData.interstagePipeData.size = sizeData.interstagePipeData.size.ConvertTo(sizeData.lengthUnits);
		  sizeData.interstagePipeData.od.Assign(vsdata.dInterStagePipeOD, sizeData.lengthUnits);
		  sizeData.interstagePipeData.wallThickness.Assign(vsdata.dInterStagePipeWall, sizeData.lengthUnits);
		  sizeData.interstagePipeData.id.Assign(vsdata.dInterStagePipeOD - vsdata.dInterStagePipeWall * 2, sizeData.lengthUnits);

		  sizeData.reliefPipeData.size = sizeData.reliefPipeData.size.ConvertTo(sizeData.lengthUnits);
		  sizeData.reliefPipeData.od.Assign(vsdata.dReliefPipeOD, sizeData.lengthUnits);
		  sizeData.reliefPipeData.wallThickness.Assign(vsdata.dReliefPipeWall, sizeData.lengthUnits);
		  sizeData.reliefPipeData.id.Assign(vsdata.dReliefPipeOD - vsdata.dReliefPipeWall * 2, sizeData.lengthUnits);

		  // Tube material data
		  sizeData.tubeMatID_US = VSIDToCVRID(vsdata.iUpstreamTubeMatlID, IDType.MatGrp);
		  sizeData.tubeMatID_DS = VSIDToCVRID(vsdata.iDownstreamTubeMatlID, IDType.MatGrp);
		  sizeData.tubeMatID_Relief = VSIDToCVRID(vsdata.iReliefTubeMatlID, IDType.MatGrp);

		  // Selected valve and relief valves.
		  sizeData.selUpstreamValve = GetValveRecData(vsdata.iUpstreamRecID, sizeData.tubeMatID_US);
		  sizeData.selUpstreamValveId = sizeData.selUpstreamValve.recId;

		  sizeData.selDownstreamValve = GetValveRecData(vsdata.iDownstreamRecID, sizeData.tubeMatID_DS);
		  sizeData.selDownstreamValveId = sizeData.selDownstreamValve.recId;

		  sizeData.selReliefValve = GetValveRecData(vsdata.iReliefRecID, sizeData.tubeMatID_Relief);
		  sizeData.selReliefValveId = sizeData.selReliefValve.recId;

		  sizeData.selUpstreamValve.stationRole = (StationRole)vsdata.iUpstreamStationRole;
		  sizeData.selDownstreamValve.stationRole = (StationRole)vsdata.iDownstreamStationRole;
		  sizeData.selReliefValve.stationRole = (StationRole)vsdata.iReliefStationRole;

		  //***********************
		  // Setup current pressure case.
		  //***********************
		  // Convert UOMVs.
		  UOM press = (UOM)VSIDToCVRID(vsdata.iPressureUOM, IDType.UOM);
		  UOM temp = (UOM)VSIDToCVRID(vsdata.iTempUOM, IDType.UOM);
		  UOM flow = (UOM)VSIDToCVRID(vsdata.iFlowUOM, IDType.UOM);
		  UOM velocity = (UOM)VSIDToCVRID(vsdata.iVelocityUOM, IDType.UOM);
		  // Vapour and critical pressures are taken as absolute values in the matching unit, while
		  // the case pressures stay in the entered unit.
		  UOM absPress = GetAbsolutePressureUOM(press);

		  sizeData.velUnits = velocity;
		  sizeData.capacityUnits = vsdata.iCapacityUOM;

		  UOM atmPress = (UOM)VSIDToCVRID(vsdata.iAtmPressureUOM, IDType.UOM);

		  // First add a pressure case.
		  sizeData.fluidData = new FluidData();
		  sizeData.fluidData.fluidId = VSIDToCVRID(vsdata.iFluidID, IDType.Fluid);
		  sizeData.fluidData.fluidState = (FluidState)VSIDToCVRID(vsdata.iFluidTypeID, IDType.FluidState);
		  sizeData.fluidData.specGrav = vsdata.dSG;
		  sizeData.fluidData.molWt = vsdata.dMW;
		  sizeData.fluidData.specHtRatio = vsdata.dK;
		  sizeData.fluidData.critPress.Assign(vsdata.dCritPress, absPress);
		  sizeData.fluidData.critTemp.Assign(vsdata.dCritTemp, temp);

		  SizingCase sizeCase = new SizingCase();
		  sizeCase.inletPress.Assign(vsdata.dInletPressure, press);
		  sizeCase.outletPress.Assign(vsdata.dOutletPressure, press);
		  sizeCase.inletTemp.Assign(vsdata.dInletTemp, temp);
		  sizeCase.flowRate.Assign(vsdata.dFlowRate, flow);
		  sizeCase.interstagePress.Assign(vsdata.dInterstagePressure, press);
		  sizeCase.vaporPress.Assign(vsdata.dVaporPressure, absPress);
		  sizeCase.reliefSetPress.Assign(vsdata.dReliefSetPressure, press);
		  sizeCase.atmPress.Assign(vsdata.dAtmPressure, atmPress);
		  sizeCase.reliefOutletPress.Assign(0, press);
		  sizeData.reliefSetPressure.Assign(vsdata.dReliefSetPressure, press);
		  sizeData.defaultInterstagePressFlag = vsdata.iManualInterstagePressure == 0 ? true : false;
		  sizeData.defaultVaporPressFlag = vsdata.iManualVaporPressure == 0 ? true : false;
		  sizeData.caseData.Add(sizeCase);

		  GetFieldData(sizeData);
		  return sizeData;
	  }

	  /// <summary>
	  /// Resets every result field so that no value from an earlier call can come back when sizing
	  /// stops early.
	  /// </summary>
	  private void ClearVSOutputs(ref ValSpeQIxvavanSizingData vsdata)
	  {
		  vsdata.dInterstagePressure = 0;
		  vsdata.dVaporPressure = 0;
		  vsdata.iFlowConditionID = 0;
		  vsdata.dRecommendedCgCv = 0;
		  vsdata.dCalculatedCgCv = 0;
		  vsdata.dDPP1 = 0;
		  vsdata.dMaxFlow = 0;
		  vsdata.dNoiseLevel1m = 0;
		  vsdata.dNoiseLevelActual = 0;
		  vsdata.dOutletVelocity = 0;
		  vsdata.dDownstreamVelocity = 0;
		  vsdata.dTubeExpansionFactor = 0;
		  vsdata.dPctOpen = 0;
		  vsdata.dOutletTemp = 0;
		  vsdata.dReqReliefCgCv = 0;
		  vsdata.dUpstreamRecDiameter = 0;
		  vsdata.dDownstreamRecDiameter = 0;
		  vsdata.dReliefRecDiameter = 0;
		  vsdata.dEffectiveStationCgCv = 0;
		  vsdata.dRecommendedCgCv = 0;
		  vsdata.dCalculatedCgCv = 0;
		  vsdata.dReqReliefCgCv = 0;
		  vsdata.iErrorID = 0;
		  vsdata.sErrorMessage = "";
	  }

	  /// <summary>
	  /// Reports only the first case, or an empty case when there is none. Each Cg/Cv result
	  /// prefers Cg when it is above 0. The results are then converted when the family's working
	  /// unit differs from the unit the caller asked for. NaN values pass through CheckIsNaN.
	  /// </summary>
	  private void ProcessValSpeQOutput(ref ValSpeQIxvavanSizingData vsdata, SizingData sizeData)
	  {
		  ClearVSOutputs(ref vsdata);
		  SizingCase sizeCase = (sizeData.caseData == null || sizeData.caseData.Count <= 0) ? new SizingCase() : (SizingCase)sizeData.caseData[0];
		  if (work.isMonitorStation)
			  vsdata.dInterstagePressure = CheckIsNaN(sizeCase.interstagePress.value);
		  if (sizeData.fluidData.fluidState == FluidState.Liquid)
			  vsdata.dVaporPressure = CheckIsNaN(sizeCase.vaporPress.value);
		  vsdata.iFlowConditionID = CVRIDToVSID((int)sizeCase.flowType, IDType.FlowType);
		  vsdata.dRecommendedCgCv = CheckIsNaN(gt(sizeCase.recCg, 0) ? sizeCase.recCg : sizeCase.recCv);
		  vsdata.dCalculatedCgCv = CheckIsNaN(gt(sizeCase.appCg, 0) ? sizeCase.appCg : sizeCase.appCv);
		  vsdata.dDPP1 = CheckIsNaN(sizeCase.dpp1Ratio);
		  vsdata.dMaxFlow = CheckIsNaN(sizeCase.maxFlow.value);
		  vsdata.dNoiseLevel1m = CheckIsNaN(sizeCase.noiseLevelAt1m.value);
		  vsdata.dNoiseLevelActual = CheckIsNaN(sizeCase.noiseLevel.value);
		  vsdata.dOutletVelocity = CheckIsNaN(sizeCase.velocity.value);
		  vsdata.dDownstreamVelocity = CheckIsNaN(sizeCase.downstreamPipeVelocity.value);
		  vsdata.dTubeExpansionFactor = CheckIsNaN(sizeCase.tubeExpFactor);
		  vsdata.dPctOpen = CheckIsNaN(sizeCase.pctOpen);
		  vsdata.dOutletTemp = CheckIsNaN(sizeCase.outletTemp.value);
		  vsdata.dReqReliefCgCv = CheckIsNaN(gt(sizeCase.calcReliefCg, 0) ? sizeCase.calcReliefCg : sizeCase.calcReliefCv);
		  vsdata.dUpstreamRecDiameter = CheckIsNaN(sizeCase.recDiamUS);
		  vsdata.dDownstreamRecDiameter = CheckIsNaN(sizeCase.recDiamDS);
		  vsdata.dReliefRecDiameter = CheckIsNaN(sizeCase.recDiamRlf);
		  vsdata.dEffectiveStationCgCv = CheckIsNaN(work.productFamily == IxvavanProductFamily.Ixvavan ? sizeData.effStationCg : sizeData.effStationCv);

		  if ((sizeData.productFamily == IxvavanProductFamily.Ixvavan) && (sizeData.capacityUnits == (int)ValSpeQCapacityUOM.Cv))
		  {
			  // Report calculated values in Cv for ValSpeQ's use
			  double c1 = work.isMonitorStation ?
				  (sizeData.selUpstreamValve.c1 + sizeData.selDownstreamValve.c1) / 2 : sizeData.selUpstreamValve.c1;

			  vsdata.dRecommendedCgCv = CheckIsNaN(CgToCv(sizeCase.recCg, c1));
			  vsdata.dCalculatedCgCv = CheckIsNaN(CgToCv(sizeCase.appCg, c1));
			  vsdata.dReqReliefCgCv = CheckIsNaN(work.hasRelief ? CgToCv(sizeCase.calcReliefCg, c1) : 0);
			  vsdata.dEffectiveStationCgCv = CheckIsNaN(CgToCv(sizeData.effStationCg, c1));
		  }
		  else if ((sizeData.productFamily == IxvavanProductFamily.Flexflo) && (sizeData.capacityUnits == (int)ValSpeQCapacityUOM.Cg))
		  {
			  // Report calculated values in Cg for ValSpeQ's use
			  double c1 = work.isMonitorStation ?
				  (sizeData.selUpstreamValve.c1 + sizeData.selDownstreamValve.c1) / 2 : sizeData.selUpstreamValve.c1;

			  vsdata.dRecommendedCgCv = CheckIsNaN(CvToCg(sizeCase.recCv, c1));
			  vsdata.dCalculatedCgCv = CheckIsNaN(CvToCg(sizeCase.appCv, c1));
			  vsdata.dReqReliefCgCv = CheckIsNaN(work.hasRelief ? CvToCg(sizeCase.calcReliefCv, c1) : 0);
			  vsdata.dEffectiveStationCgCv = CheckIsNaN(CvToCg(sizeData.effStationCv, c1));
		  }
		  // The error id covers warnings as well as errors. Id 0 means no message, and the text is
		  // then empty.
		  vsdata.iErrorID = GetVSErrorID(work.msgList);
		  vsdata.sErrorMessage = (vsdata.iErrorID == 0) ? "" : GetErrorMsgFromID(vsdata.iErrorID);
	  }

	  /// <summary>
	  /// Loads one product row by id from the table for the current mode, mapping the series id
	  /// into the internal enum. Only Model900TE rebuilds its stock number, using the tube material
	  /// passed in.
	  /// </summary>
	  private ValveData GetValveRecData(int recId, int tubeMatId)
	  {
		  ValveData vdata = new ValveData();

		  if (recId == 0)
		  {
			  //vdata set to default values
			  vdata.c1 = 35;
			  vdata.xt = 0.5;
			  vdata.fl = Math.Sqrt(0.62);
			  vdata.fd = 1;
			  return vdata;
		  }

		  string tableName = bValSpeQSizing ? "IXVAVAN_PRODUCT_DATA_L" : "PRODUCT_DATA_L";
		  string sql = "SELECT * FROM " + tableName + " WHERE ID = " + recId;
		  DataTable dt = CalcCommon.CCalcCommon.GetDataTable(dataConn, sql);
		  if (dt.Rows.Count == 0)
		  {
			  //vdata set to default values
			  vdata.c1 = 35;
			  vdata.xt = 0.5;
			  vdata.fl = Math.Sqrt(0.62);
			  vdata.fd = 1;
			  dt.Clear();
			  dt.Dispose();
			  return vdata;
		  }

		  DataRow r = dt.Rows[0];
		  vdata.productFamily = (IxvavanProductFamily)Convert.ToInt32(r["PRODUCT_FAMILY_ID"].ToString());
		  vdata.valveSeries = (ValveSeries)VSIDToCVRID(Convert.ToInt32(r["VALVE_SERIES_ID"].ToString()), IDType.Model);
		  vdata.recId = Convert.ToInt32(r["ID"].ToString());
		  vdata.inletSizeId = Convert.ToInt32(r["INLET_SIZE_ID"].ToString());
		  vdata.valveSizeId = Convert.ToInt32(r["VALVE_SIZE_ID"].ToString());
		  vdata.endConnTypeId = Convert.ToInt32(r["END_CONN_TYPE_ID"].ToString());
		  vdata.ratingClassId = Convert.ToInt32(r["RATING_CLASS_ID"].ToString());
		  vdata.percentCap = Convert.ToInt32(r["PERCENT_CAPACITY"].ToString());
		  vdata.desc = r["DESCRIPTION"].ToString();
		  vdata.stockNo = r["STOCK_NO"].ToString();
		  vdata.maxP1 = new TValue() { value = r["MAX_P1"].ToString() == "" ? 0 : Convert.ToDouble(r["MAX_P1"].ToString()), uomId = (int)UOM.PSIG };
		  vdata.maxQ = new TValue() { value = r["MAX_Q"].ToString() == "" ? 0 : Convert.ToDouble(r["MAX_Q"].ToString()), uomId = (int)UOM.GPM };
		  vdata.noiseCode = r["NOISE_CODE"].ToString();
		  vdata.portTypeId = Convert.ToInt32(r["PORT_TYPE_ID"].ToString());
		  vdata.cv = (r["CV"].ToString() == "" ? 0 : Convert.ToDouble(r["CV"].ToString()));
		  vdata.cg = (r["CG"].ToString() == "" ? 0 : Convert.ToDouble(r["CG"].ToString()));
		  vdata.c1 = (r["C1"].ToString() == "" ? 0 : Convert.ToDouble(r["C1"].ToString()));
		  vdata.xt = (r["XT"].ToString() == "" ? 0 : Convert.ToDouble(r["XT"].ToString()));
		  vdata.fl = (r["FL"].ToString() == "" ? 0 : Convert.ToDouble(r["FL"].ToString()));
		  vdata.fd = (r["FD"].ToString() == "" ? 0 : Convert.ToDouble(r["FD"].ToString()));
		  vdata.maxDPPsi = (r["MAX_DP_PSI"].ToString() == "" ? 0 : Convert.ToDouble(r["MAX_DP_PSI"].ToString()));
		  vdata.minTempDegF = 0;
		  vdata.maxTempDegF = 0;
		  if (vdata.valveSeries == ValveSeries.Model900TE)
		  {
			  //need to use this tubeMatId passed in, the lowest on the rating or the pressure drop
			  vdata.tubeMatId = tubeMatId;
			  vdata.stockNo = GetFigureNumberFlexfloModel900TE(vdata);
		  }
		  dt.Clear();
		  dt.Dispose();
		  return vdata;
	  }

	  /// <summary>
	  /// Looks up message text by the caller's error id. A missing row gives an empty string, and
	  /// the case-number prefix is removed.
	  /// </summary>
	  private string GetErrorMsgFromID(int id)
	  {
		  string table = bValSpeQSizing ? "IXVAVAN_ERROR_MSG_M" : "ERROR_MSG_M";
		  string sql = "SELECT ERROR_MSG_REF FROM " + table + " WHERE VALSPEQ_ID = " + id;
		  return (CalcCommon.CCalcCommon.GetScalar(dataConn, sql) ?? "").ToString().Replace("CASE %0: ", "");
	  }

	  /// <summary>
	  /// Infers the station and relief product family from the fluid state when no valve is chosen,
	  /// and from the chosen valves' series otherwise. A series outside both lists gives 0. In a
	  /// monitor station, either valve being Ixvavan makes the station Ixvavan, and Flexflo needs
	  /// both valves.
	  /// </summary>
	  private void GetProductFamilyForValSpeQSizing(ref SizingData sizeData)
	  {
		  bool bMonitor = (sizeData.statType == StationType.Monitor || sizeData.statType == StationType.MonitorWithRelief);
		  bool bRelief = (sizeData.statType == StationType.SingleWithRelief || sizeData.statType == StationType.MonitorWithRelief);
		  bool Upstream_Ixvavan = InList((int)sizeData.selUpstreamValve.valveSeries, new int[] { (int)ValveSeries.Flowgrid, (int)ValveSeries.FlowgridSlamShut, (int)ValveSeries.FlowMax, (int)ValveSeries.SlamShut });
		  bool Downstream_Ixvavan = InList((int)sizeData.selDownstreamValve.valveSeries, new int[] { (int)ValveSeries.Flowgrid, (int)ValveSeries.FlowgridSlamShut, (int)ValveSeries.FlowMax, (int)ValveSeries.SlamShut });
		  bool Upstream_Flexflo = (sizeData.selUpstreamValve.valveSeries == ValveSeries.Model900TE);
		  bool Downstream_Flexflo = (sizeData.selDownstreamValve.valveSeries == ValveSeries.Model900TE);
		  bool Relief_Ixvavan = InList((int)sizeData.selReliefValve.valveSeries, new int[] { (int)ValveSeries.Flowgrid, (int)ValveSeries.FlowgridSlamShut, (int)ValveSeries.FlowMax, (int)ValveSeries.SlamShut });
		  bool Relief_Flexflo = (sizeData.selReliefValve.valveSeries == ValveSeries.Model900TE);

		  // Determine station product family.
		  if (!bMonitor)
		  {
			  if (sizeData.selUpstreamValveId == 0)
			  {
				  if (sizeData.fluidData.fluidState == FluidState.Gas)
					  sizeData.productFamily = IxvavanProductFamily.Ixvavan;
				  else if (sizeData.fluidData.fluidState == FluidState.Liquid)
					  sizeData.productFamily = IxvavanProductFamily.Flexflo;
			  }
			  else if (sizeData.selUpstreamValveId > 0)
			  {
				  sizeData.productFamily = Upstream_Ixvavan ? IxvavanProductFamily.Ixvavan : Upstream_Flexflo ? IxvavanProductFamily.Flexflo : 0;
			  }
		  }
		  else
		  {
			  if (sizeData.selUpstreamValveId == 0 && sizeData.selDownstreamValveId == 0)
			  {
				  if (sizeData.fluidData.fluidState == FluidState.Gas)
					  sizeData.productFamily = IxvavanProductFamily.Ixvavan;
				  else if (sizeData.fluidData.fluidState == FluidState.Liquid)
					  sizeData.productFamily = IxvavanProductFamily.Flexflo;
			  }
			  else if (sizeData.selUpstreamValveId != 0 && sizeData.selDownstreamValveId != 0)
			  {
				  sizeData.productFamily = Upstream_Ixvavan || Downstream_Ixvavan ? IxvavanProductFamily.Ixvavan : Upstream_Flexflo && Downstream_Flexflo ? IxvavanProductFamily.Flexflo : 0;
			  }
			  else if (sizeData.selUpstreamValveId != 0)
			  {
				  sizeData.productFamily = Upstream_Ixvavan ? IxvavanProductFamily.Ixvavan : Upstream_Flexflo ? IxvavanProductFamily.Flexflo : 0;
			  }
			  else if (sizeData.selDownstreamValveId != 0)
			  {
				  sizeData.productFamily = Downstream_Ixvavan ? IxvavanProductFamily.Ixvavan : Downstream_Flexflo ? IxvavanProductFamily.Flexflo : 0;
			  }
		  }

		  if (bRelief)
		  {
			  if (sizeData.selReliefValveId == 0)
			  {
				  sizeData.reliefProductFamily = sizeData.fluidData.fluidState == FluidState.Gas ? IxvavanProductFamily.Ixvavan : IxvavanProductFamily.Flexflo;
			  }
			  else if (sizeData.selReliefValveId > 0)
			  {
				  sizeData.reliefProductFamily = Relief_Ixvavan ? IxvavanProductFamily.Ixvavan : Relief_Flexflo ? IxvavanProductFamily.Flexflo : 0;
			  }
		  }
	  }

	  /// <summary>
	  /// Gas: d = √(0.00125·lb/h·√SG / p2). For example, 1000 lb/h, SG 0.6 and 50 psia give about
	  /// 0.139. Liquid: d = √(gpm·√SG / 75), so 300 gpm of water gives 2. Any other state returns
	  /// 0.
	  /// </summary>
	  private double CalcRecDiameter(FluidState fluidState, TValue outletPress, TValue atmPress, TValue flowRate, Densities density, double specGrav)
	  {

		  double outCalcRecDia = 0.0;
		  double p2 = outletPress.ConvertTo(UOM.PSIA, atmPress).value;
		  double flowForCalc = 0;
		  if (fluidState == FluidState.Gas)
		  {
			  flowForCalc = flowRate.ConvertTo(UOM.PPH, specGrav, true).value;
			  outCalcRecDia = Math.Sqrt(1250.0 / 1000000 * flowForCalc * Math.Sqrt(specGrav) / p2);
		  }
		  else if (fluidState == FluidState.Liquid)
		  {
			  flowForCalc = flowRate.ConvertTo(UOM.GPM, specGrav, true).value;
			  outCalcRecDia = Math.Sqrt(flowForCalc * Math.Sqrt(specGrav) / 75);
		  }
		  return outCalcRecDia;
	  }

	  /// <summary>
	  /// True only when a tube row exists and the temperature lies within its joined limits. A
	  /// blank limit counts as 0.
	  /// </summary>
	  private bool CheckTubeTemp(int tubeMatId, double temp)
	  {
		  bool bRet = false;
		  DataRow[] rs = work.dtTubeData.Select("TUBE_MATERIAL_ID = " + tubeMatId);
		  if (rs.Length > 0)
		  {
			  DataRow r = rs[0];
			  double minTemp = (r["PM_MIN_TEMP"].ToString() == "" ? 0 : Convert.ToDouble(r["PM_MIN_TEMP"].ToString()));
			  double maxTemp = (r["PM_MAX_TEMP"].ToString() == "" ? 0 : Convert.ToDouble(r["PM_MAX_TEMP"].ToString()));
			  bRet = gte(temp, minTemp) && lte(temp, maxTemp);
		  }
		  return bRet;
	  }

	  /// <summary>
	  /// True only when a tube row exists, its MAX_DP_PSI is not 0 and the drop does not exceed it.
	  /// </summary>
	  private bool CheckTubeDP(int tubeMatId, double dp)
	  {
		  bool bRet = false;
		  DataRow[] rs = work.dtTubeData.Select("TUBE_MATERIAL_ID = " + tubeMatId);
		  if (rs.Length > 0)
		  {
			  DataRow r = rs[0];
			  double maxDP = (r["MAX_DP_PSI"].ToString() == "" ? 0 : Convert.ToDouble(r["MAX_DP_PSI"].ToString()));
			  bRet = !eq(maxDP, 0) && lte(dp, maxDP);
		  }
		  return bRet;
	  }

	  /// <summary>
	  /// Loads every product row with its size in inches and its model temperature limits, ordered
	  /// by id. The caller filters it in memory and disposes it.
	  /// </summary>
	  private DataTable GetProductDataTable()
	  {
		  string sql = "SELECT PDL.*, VS.VALVE_SIZEIN, VM.MIN_TEMP_F AS VM_MIN_TEMP_F, VM.MAX_TEMP_F AS VM_MAX_TEMP_F FROM IXVAVAN_PRODUCT_DATA_L PDL, VALVESIZE_M VS, VALVEMODEL_M VM WHERE PDL.VALVE_SIZE_ID = VS.SIZE_ID AND PDL.VALVE_SERIES_ID = VM.VALVE_MODEL_ID ORDER BY ID";
		  return (CalcCommon.CCalcCommon.GetDataTable(dataConn, sql));
	  }

	  private ValSpeQAutoSelWork ProcessValSpeQAutoSelInput(ValSpeQIxvavanSelectionData vsData)
	  {
		  GetFieldData(vsData);

		  ValSpeQAutoSelWork vsWork = new ValSpeQAutoSelWork();
		  // The selection work keeps its own message list. GetVSErrorID reads it when no valve is
		  // found.
		  InitMessaging(ref vsWork.msgList);
		  vsWork.productFamily = (IxvavanProductFamily)VSIDToCVRID(vsData.iProductFamilyID, IDType.ProdFamily);
		  vsWork.fluidState = (FluidState)VSIDToCVRID(vsData.iFluidType, IDType.FluidState);
		  vsWork.pressUOM = (UOM)VSIDToCVRID(vsData.iPressureUOM, IDType.UOM);
		  vsWork.tempUOM = (UOM)VSIDToCVRID(vsData.iTempUOM, IDType.UOM);
		  vsWork.capacityUOM = vsData.iCapacityUOM;
		  vsWork.prefEndConnId = vsData.iPrefEndConnection;
		  vsWork.hasMonitor = vsData.iHasMonitor == 1 ? true : false;
		  // Setup download limits.
		  UOM gPressUnits = GetGenericPressureUOM(vsWork.pressUOM);

		  // Atm pressure
		  UOM atmPressureUOM = (UOM)VSIDToCVRID(vsData.iAtmPressureUOM, IDType.UOM);

		  vsWork.atmPress.Assign(vsData.dAtmPressure, atmPressureUOM);
		  vsWork.minDP.Assign(vsData.dMinDeltaP, gPressUnits);
		  vsWork.maxDP.Assign(vsData.dMaxDeltaP, gPressUnits);
		  vsWork.maxInletPress.Assign(vsData.dMaxInletPress, vsWork.pressUOM);
		  vsWork.minInletTemp.Assign(vsData.dMinInletTemp, vsWork.tempUOM);
		  vsWork.maxInletTemp.Assign(vsData.dMaxInletTemp, vsWork.tempUOM);
		  vsWork.minRecCgCv = vsData.dMinRecommendedCgCv;
		  vsWork.maxRecCgCv = vsData.dMaxRecommendedCgCv;
		  vsWork.minRecDiam = vsData.dMinRecommendedDiameter;
          vsWork.minRecDiam2 = vsData.dMinRecommendedDiameter2;

		  GetFieldData(vsWork);

		  return vsWork;
	  }

	  /// <summary>
	  /// Chooses one valve from the cached product table. A row must be 100 % capacity, in the
	  /// series for the family, meet the maximum recommended coefficient (×√2 with a monitor), have
	  /// a MAX_P1 at or above the inlet limit in PSIG, and have temperature limits spanning the
	  /// inlet range. The preferred end connection narrows the result further. The first row after
	  /// sorting by series, size, coefficient and rating wins.
	  /// </summary>
	  private void SelectValvesForValSpeQ(ref ValSpeQAutoSelWork vsWork, DataTable dtProductData)
	  {
		  // Ensure all units are standard.
          vsWork.maxDP.ConvertTo(UOM.PSID);
          vsWork.minDP.ConvertTo(UOM.PSID);

          double maxInPress = vsWork.maxInletPress.ConvertTo(UOM.PSIG, vsWork.atmPress).value;
          double minInTemp = vsWork.minInletTemp.ConvertTo(UOM.DegF).value;
          double maxInTemp = vsWork.maxInletTemp.ConvertTo(UOM.DegF).value;
          double maxCg = vsWork.hasMonitor ? vsWork.maxRecCgCv * Math.Sqrt(2) : vsWork.maxRecCgCv;
		  string strCgCode = (vsWork.capacityUOM == (int)ValSpeQCapacityUOM.Cv) ? "CV" : "CG";
		  string strSeriesIds = (vsWork.productFamily == IxvavanProductFamily.Flexflo) ? "84" : "81,82,83,85";
          string strWhere = "(VALVE_SERIES_ID IN (" + strSeriesIds + ")) AND (" + strCgCode + " >= " + maxCg.ToString(CultureInfo.InvariantCulture) +
              ") AND (MAX_P1 >= " + maxInPress.ToString(CultureInfo.InvariantCulture) +
              ") AND (PERCENT_CAPACITY = 100" +
              ") AND (VM_MIN_TEMP_F <= " + minInTemp.ToString(CultureInfo.InvariantCulture) +
              ") AND (VM_MAX_TEMP_F >= " + maxInTemp.ToString(CultureInfo.InvariantCulture) + ") ";

		  DataRow[] rrows = dtProductData.Select(strWhere, "VALVE_SERIES_ID ASC, VALVE_SIZEIN ASC, " + strCgCode + " ASC, RATING_CLASS_ID ASC");
		  // The error goes into vsWork.msgList, and recId stays 0, which tells the caller that
		  // nothing was found.
		  if (rrows.Length == 0)
		  {
			  vsWork.msgList.AddMessage(ERR_NO_SUITABLE_VALVES);
		  }
		  else
		  {
			  if (vsWork.prefEndConnId > 0)
			  {
				  strWhere = strWhere + "AND (END_CONN_TYPE_ID = " + vsWork.prefEndConnId + ") ";
				  rrows = dtProductData.Select(strWhere, "VALVE_SERIES_ID ASC, VALVE_SIZEIN ASC, " + strCgCode + " ASC, RATING_CLASS_ID ASC");
				  if (rrows.Length == 0)
				  {
					  vsWork.msgList.AddMessage(WARN_NO_SUITABLE_VALVES_FOR_ENDCONN);
					  // Returning here leaves recId at 0, even though valves exist without the
					  // end-connection filter.
					  return;
				  }
			  }
			  DataRow r;
			  r = rrows[0];
              vsWork.recId = r["ID"].ToString() == "" ? 0 : Convert.ToInt32(r["ID"].ToString());
			  int valveSeriesId = r["VALVE_SERIES_ID"].ToString() == "" ? 0 : Convert.ToInt32(r["VALVE_SERIES_ID"].ToString());
			  int valveSizeId = r["VALVE_SIZE_ID"].ToString() == "" ? 0 : Convert.ToInt32(r["VALVE_SIZE_ID"].ToString());
			  int ratingClassId = r["RATING_CLASS_ID"].ToString() == "" ? 0 : Convert.ToInt32(r["RATING_CLASS_ID"].ToString());
			  int percentCap = r["PERCENT_CAPACITY"].ToString() == "" ? 0 : Convert.ToInt32(r["PERCENT_CAPACITY"].ToString());
			  int portTypeId = r["PORT_TYPE_ID"].ToString() == "" ? 0 : Convert.ToInt32(r["PORT_TYPE_ID"].ToString());

			  //Select tube material for first valve found
			  if (strSeriesIds == "84")
			  {
				  // ANSI_600 ratings get Nitrile_846 and all other ratings get Nitrile_814.
				  // Throttle plates are not chosen for this series.
				  if (ratingClassId == (int)ANSIRatingClass.ANSI_600)
					  vsWork.tubeMatlId = (int)TubeMat.Nitrile_846;
				  else
					  vsWork.tubeMatlId = (int)TubeMat.Nitrile_814;
			  }
			  else
			  {
                  // select throttle plate based on valve series, size & rating, flow coeff (percent open), type
                  vsWork.throttlePlateId = GetDefaultThrottlePlate(valveSeriesId, valveSizeId, ratingClassId, percentCap, portTypeId);
			  }

			  //The recommended valves for up & downstream are the same, so just store this twice for 2 station valve selection
			  if (vsWork.hasMonitor)
			  {
				  vsWork.recId2 = vsWork.recId;
				  vsWork.tubeMatlId2 = vsWork.tubeMatlId;
				  vsWork.throttlePlateId2 = vsWork.throttlePlateId;
			  }
		  }
	  }

	  /// <summary>
	  /// Returns "_" when the id has no row, matching the blank-code marker used by the
	  /// figure-number builders.
	  /// </summary>
	  private string GetTubeMatCodeForValSpeQ(int tubeMatlId)
	  {
		  string sql = "SELECT MATERIAL_CODE FROM IXVAVAN_TUBE_MATERIAL_M WHERE TUBE_MATERIAL_ID = " + tubeMatlId;
		  object obj = CalcCommon.CCalcCommon.GetScalar(dataConn, sql);
		  string sCode = (obj != null) ? obj.ToString() : "_";
		  return sCode;
	  }

	  /// <summary>
	  /// Joins the ids of all errors and then all warnings into an IN list, for example "8,12". The
	  /// query sorts matching rows by severity and then rank, and the first column of the first row
	  /// is returned as the caller's id. Returns 0 when there are no messages or no row.
	  /// </summary>
	  private int GetVSErrorID(CalcMessageList msgList)
	  {
		  string msgIDs = "";
		  ArrayList messages = new ArrayList();
		  if (msgList.HasErrors())
		  {
			  messages.AddRange(msgList.GetErrors());
		  }
		  if (msgList.HasWarnings())
		  {
			  messages.AddRange(msgList.GetWarnings());
		  }

		  if (messages.Count == 0)
			  return 0;

		  foreach (CCalcCommon.CalcMessage m in messages)
		  {
			  if (msgIDs != "")
				  msgIDs += ",";

			  msgIDs += m.msgId;
		  }

		  string sql = @"SELECT VALSPEQ_ID, ERROR_RANK, SEVERITY_ID " +
			  " FROM IXVAVAN_ERROR_MSG_M M, ERROR_M V" +
			  " WHERE M.VALSPEQ_ID = V.ERROR_NO AND ERROR_MSG_ID IN (" + msgIDs + ") ORDER BY SEVERITY_ID, ERROR_RANK;";

		  return (int)(CalcCommon.CCalcCommon.GetScalar(dataConn, sql) ?? 0);
	  }

	  /// <summary>
	  /// Noise of a valve with a noise controller. Four controller stages and the valve are
	  /// modelled as a chain from the outlet back to the inlet. Each stage's outlet is the previous
	  /// stage's inlet, and stage 0 takes whatever drop remains. The stage levels are added as
	  /// powers, so two stages of 80 dBA give 10·log10(2·10⁸) ≈ 83.0 dBA. Any stage with a nonzero
	  /// status makes the whole result 0 dBA with that status.
	  /// </summary>
	  private NoiseCalcOutput CalcNoiseLevelFlowgridNC(SizingCase sizeCase, PipeData pipeData, ThrottlePlateStyle throtStyle, ValveData vdata, NoiseCalcInput noiseInput)
	  {
		  NoiseCalcOutput ret = new NoiseCalcOutput();
		  TValue obsDistance = gt(noiseInput.obsDistance.value, 0) ? noiseInput.obsDistance : work.noiseDistance;

		  LoadNCData(vdata);

		  double stageInletPress = 0;
		  double sumPower = 0;
		  double totalLevel;

		  // Noise controller stages first, the valve itself last.
		  for (int stage = 4; stage >= 0; stage--)
		  {
			  SizingCase stageCase = sizeCase;
			  stageCase.inletPress = stageCase.inletPress.ConvertTo(UOM.PSIA, stageCase.atmPress);
			  stageCase.outletPress = stageCase.outletPress.ConvertTo(UOM.PSIA, stageCase.atmPress);
			  stageCase.flowRate = stageCase.flowRate.ConvertTo(UOM.PPH, work.fluidData.specGrav, true);
			  // From the second stage on, this stage's outlet is the inlet pressure found for the
			  // previous stage.
			  if (gt(stageInletPress, 0))
				  stageCase.outletPress.Assign(stageInletPress, UOM.PSIA);

			  double stageCg = stage == 0 ? work.cg : work.nccg;
			  double stageC1 = stage == 0 ? work.c1 : work.ncc1;
			  double stageFd = stage == 0 ? work.fd : work.ncfd;
			  double stageFl = stage == 0 ? work.fl : work.ncfl;
			  // Stage 0 is the valve itself, so its drop is whatever remains between the case
			  // inlet and the last controller stage's inlet.
			  double stageDp = stage == 0 ? stageCase.inletPress.value - stageCase.outletPress.value : CalcStageDP(stageCase, vdata.cg, stageCg, stageC1, stageFl);

			  stageInletPress = stageCase.outletPress.value + stageDp;
			  stageCase.inletPress.Assign(stageInletPress, UOM.PSIA);

			  noiseInput = BuildNoiseCalcInputStruct(stageCase, pipeData, throtStyle, vdata);
			  noiseInput.valveCg = stageCg;
			  noiseInput.valveCv = 0;
			  noiseInput.c1 = stageC1;
			  noiseInput.fd = stageFd;
			  noiseInput.fl = stageFl;
			  if (gt(obsDistance.value, 0))
				  noiseInput.obsDistance = obsDistance;

			  NoiseCalcOutput stageOutput = CalcNoiseLevel(noiseInput);
			  if (stageOutput.status != 0)
			  {
				  ret.noiseLevel.Assign(0, UOM.DBA);
				  ret.regime = 0;
				  ret.status = stageOutput.status;
				  return ret;
			  }

			  sumPower += Math.Pow(10, stageOutput.noiseLevel.value / 10);
		  }

		  totalLevel = 10 * Math.Log10(sumPower);
		  ret.noiseLevel.Assign(totalLevel, UOM.DBA);
		  ret.regime = 0;
		  ret.status = 0;
		  return ret;
	  }

	  /// <summary>
	  /// Finds the drop across one controller stage that passes the case's mass flow. The first
	  /// guess is dp·fs/2. While no bounds are known, the guess doubles when the flow is too low
	  /// and halves when it is too high; once both bounds exist it bisects. It stops after 50 tries
	  /// or when the flow is within 1 lb/h. For example, 10 psi giving 600 of 1000 lb/h moves to
	  /// 20; if 20 gives 1200, the next try is 15.
	  /// </summary>
	  private double CalcStageDP(SizingCase sizeCase, double valveCg, double stageCg, double stageC1, double stageFL)
	  {
		  double p1 = sizeCase.inletPress.ConvertTo(UOM.PSIA, sizeCase.atmPress).value;
		  double p2 = sizeCase.outletPress.ConvertTo(UOM.PSIA, sizeCase.atmPress).value;
		  double w = sizeCase.flowRate.ConvertTo(UOM.PPH, work.fluidData.specGrav, true).value;
		  double dp = Math.Abs(p1 - p2);
		  double fs = CalcFS(dp, p1, sizeCase.appCg, valveCg);
		  double stageDp = dp * (fs / 2);
		  // sizeCase is a copy, so moving its inlet pressure affects only this search.
		  sizeCase.inletPress.value = p2 + stageDp;

		  double stageFlow = 0;
		  double lowDp = 0;
		  double highDp = 0;
		  int iteration = 1;

		  // Bisect the stage pressure drop until the stage passes the required flow.
		  do
		  {
			  SizingInput sizeInput = BuildSizingInputStruct(sizeCase, CalcType.Flow, ValveType.Regulator, stageDp);
			  sizeInput.cg = stageCg;
			  sizeInput.c1 = stageC1;
			  sizeInput.fl = stageFL;
			  // The gas equation is called directly, with the trial drop passed as
			  // PressureDropOverride, so the stage's flow at that drop can be compared with the
			  // target.
			  SizingOutput sizeOutput = IxvavanGasSizing(sizeInput);
			  stageFlow = sizeOutput.flowRate.ConvertTo(UOM.PPH, work.fluidData.specGrav, true).value;

			  if (lt(stageFlow, w))
			  {
				  lowDp = stageDp;
				  if (eq(highDp, 0))
					  stageDp *= 2;
				  else
					  stageDp = (highDp + lowDp) / 2;
			  }
			  else if (gt(stageFlow, w))
			  {
				  highDp = stageDp;
				  if (eq(lowDp, 0))
					  stageDp /= 2;
				  else
					  stageDp = (highDp + lowDp) / 2;
			  }

			  sizeCase.inletPress.value = p2 + stageDp;
			  iteration++;
		  } while (iteration <= 50 && gt(Math.Truncate(Math.Abs(stageFlow - w)), 0));

		  return stageDp;
	  }

	  /// <summary>
	  /// Positional "?" placeholders are filled from parms in order. PORT_TYPE_ID 0 rows match any
	  /// port type. Only the first row is read.
	  /// </summary>
	  private void LoadNCData(ValveData vdata)
	  {
		  string sql = "SELECT TOP 1 SSP_CG, SSP_C1, FD, FL FROM IXVAVAN_NOISECONTROLLER_DATA_L" +
			  " WHERE VALVE_SERIES_ID = ?" +
			  " AND INLET_SIZE_ID = ?" +
			  " AND VALVE_SIZE_ID = ?" +
			  " AND PORT_TYPE_ID IN (0, ?)";
		  SetParms(new object[] { CVRIDToVSID((int)vdata.valveSeries, IDType.Model), vdata.inletSizeId, vdata.valveSizeId, vdata.portTypeId });
		  using (DataTable dt = CalcCommon.CCalcCommon.GetDataTable(dataConn, sql, parms))
		  {
			  if (dt != null && dt.Rows.Count > 0)
			  {
				  work.nccg = Convert.ToDouble(dt.Rows[0]["SSP_CG"]);
				  work.ncc1 = Convert.ToDouble(dt.Rows[0]["SSP_C1"]);
				  work.ncfd = Convert.ToDouble(dt.Rows[0]["FD"]);
				  work.ncfl = Convert.ToDouble(dt.Rows[0]["FL"]);
			  }
		  }
	  }

	  /// <summary>
	  /// theta is the required over the rated Cg. The query takes the first table row whose THETA
	  /// and DPP1 are at or above the actual values, sorted ascending. Returns 0 when no row
	  /// qualifies.
	  /// </summary>
	  private double CalcFS(double dp, double p1, double reqCg, double ratedCg)
	  {
		  double dpp1 = dp / p1;
		  double theta = reqCg / ratedCg;
		  string sql = "SELECT TOP 1 FS FROM IXVAVAN_NOISECONTROLLER_FS_S WHERE (THETA >= ?) AND (DPP1 >= ?) ORDER BY THETA, DPP1";
		  SetParms(new object[] { theta, dpp1 });
		  return Convert.ToDouble(CalcCommon.CCalcCommon.GetScalar(dataConn, sql, parms) ?? 0);
	  }

      /// <summary>
      /// Null rating or port columns count as 0 and so match any value. The row with the lowest
      /// RANK wins, and 0 is returned when none matches.
      /// </summary>
      private int GetDefaultThrottlePlate(int valveSeriesId, int valveSizeId, int ratingClassId, int percentCap, int portTypeId)
      {
          int retval;

          string sql;

          sql = "SELECT TOP 1 THROTTLE_PLATE_STYLE_ID FROM IXVAVAN_VALVE_THROTTLE_PLATE_L" +
                " WHERE VALVE_SERIES_ID = ?" +
                " AND VALVE_SIZE_ID = ?" +
                " AND IIf(IsNull(RATING_CLASS_ID), 0, RATING_CLASS_ID) IN (0, ?)" +
                " AND PERCENT_CAPACITY = ?" +
                " AND IIf(IsNull(PORT_TYPE_ID), 0, PORT_TYPE_ID) IN (0, ?)" +
                " ORDER BY RANK";
          SetParms(new object[] { valveSeriesId, valveSizeId, ratingClassId, percentCap, portTypeId});
          retval = Convert.ToInt32(CalcCommon.CCalcCommon.GetScalar(dataConn, sql, parms) ?? 0);

          return retval;
      }
	  #endregion
  }
}
