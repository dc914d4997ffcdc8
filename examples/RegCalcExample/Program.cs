// The host's part, as ValSpeQ and PFExpress play it: run with the path of the product database script.
using System;
using System.Collections;
using System.Data.OleDb;
using RegCalc;
using static CalcCommon.CCalcCommon;

// The script path defaults to "RegCalc.sql" when no argument is given. Both the ValSpeQ object
// (through SetDataSource) and the PFExpress connection below read this same file.
string script = args.Length > 0 ? args[0] : "RegCalc.sql";

// ValSpeQ (its own ids: PSIG 102, deg F 111, MSCFH 124, ft/s 141, inch 131, meter 133, Cg 136).
CRegCalc calc = new CRegCalc();
// SetDataSource only records the file name. OpenDBConnection builds a Jet connection string from
// it, and only when the object has no connection yet.
calc.SetDataSource(script);
CRegCalc.ValSpeQIxvavanSelectionData sel = new CRegCalc.ValSpeQIxvavanSelectionData()
{
	iProductFamilyID = 21, iFluidType = 11, iPressureUOM = 102, iTempUOM = 111, iCapacityUOM = 136, iAtmPressureUOM = 101,
	dAtmPressure = 14.7, dMinDeltaP = 100, dMaxDeltaP = 240, dMaxInletPress = 300, dMinInletTemp = 40, dMaxInletTemp = 60,
	dMinRecommendedCgCv = 400, dMaxRecommendedCgCv = 700
};
// The struct goes by ref, so the results the call writes into sel (iRecId, iThrottlePlateId and
// the error fields) can be read after it returns.
int ret = calc.ValSpeQIxvavanSelection(ref sel);
Console.WriteLine("ValSpeQ selection: {0}, valve {1}, throttle plate {2}, error {3} {4}", ret, sel.iRecId, sel.iThrottlePlateId, sel.iErrorID, sel.sErrorMessage);

// The upstream valve and throttle plate come from the selection's results, so this struct has to
// be built after ValSpeQIxvavanSelection has run. Pipe OD and wall values are given directly
// alongside the size and schedule ids.
CRegCalc.ValSpeQIxvavanSizingData siz = new CRegCalc.ValSpeQIxvavanSizingData()
{
	iStationTypeID = 31, iProductFamilyID = 21, iWorkerPosition = 1, iUpstreamRecID = sel.iRecId, iUpstreamThrottlePlateStyleID = sel.iThrottlePlateId,
	iInletPipeSizeID = 3, iInletPipeScheduleID = 40, dInletPipeOD = 2.375, dInletPipeWall = 0.154,
	iOutletPipeSizeID = 5, iOutletPipeScheduleID = 40, dOutletPipeOD = 4.5, dOutletPipeWall = 0.237,
	dCapacityFactor = 100, dDistanceToObserver = 3, iDistanceUOM = 133, dFlowRate = 200, dInletPressure = 300, dOutletPressure = 60,
	dInletTemp = 60, dAtmPressure = 14.7, iFluidTypeID = 11, iFluidID = 51, iFlowUOM = 124, iPressureUOM = 102, iTempUOM = 111,
	iVelocityUOM = 141, iPipeValveSizeUOM = 131, iCapacityUOM = 136, iAtmPressureUOM = 101
};
ret = calc.ValSpeQIxvavanSizing(ref siz);
Console.WriteLine("ValSpeQ sizing: {0}, Cg calc {1:F1} rec {2:F1} station {3:F1}, max flow {4:F1} MSCFH, {5:F1} % open, noise {6:F1} dBA ({7:F1} at 1 m), " +
	"velocity {8:F1}/{9:F1} ft/s, outlet {10:F1} F, rec diameter {11:F2} in, error {12} {13}", ret, siz.dCalculatedCgCv, siz.dRecommendedCgCv,
	siz.dEffectiveStationCgCv, siz.dMaxFlow, siz.dPctOpen, siz.dNoiseLevelActual, siz.dNoiseLevel1m, siz.dOutletVelocity, siz.dDownstreamVelocity,
	siz.dOutletTemp, siz.dUpstreamRecDiameter, siz.iErrorID, siz.sErrorMessage);

// PFExpress: a connection handed to the constructor, two pressure cases.
CRegCalc.SizingData sd = new CRegCalc.SizingData()
{
	sizingType = CRegCalc.SizingType.Preliminary, productFamily = CRegCalc.IxvavanProductFamily.Ixvavan, statType = CRegCalc.StationType.Single,
	fluidData = new FluidData() { fluidId = 1, fluidState = FluidState.Gas }, throtStyle = CRegCalc.ThrottlePlateStyle.DrilledHole,
	inletPipeData = new PipeData() { sizeId = 3, scheduleId = 1 }, outletPipeData = new PipeData() { sizeId = 5, scheduleId = 1 },
	velUnits = UOM.FTPERSEC, caseData = new ArrayList()
};
// Assign stores the number with its unit. Converted to inches through the METER scale, 3 m becomes
// 3 × 39.37008 = 118.1 in.
sd.noiseDistance.Assign(3, UOM.METER);
// Each array is {inlet psig, outlet psig, flow MSCFH}, so the two cases are 300/60/200 and
// 150/60/150.
foreach (double[] c in new double[][] { new double[] { 300, 60, 200 }, new double[] { 150, 60, 150 } })
{
	// Each pass builds its own case before adding it, so the two entries in caseData stay
	// separate.
	CRegCalc.SizingCase sc = new CRegCalc.SizingCase();
	sc.inletPress.Assign(c[0], UOM.PSIG);
	sc.outletPress.Assign(c[1], UOM.PSIG);
	sc.flowRate.Assign(c[2], UOM.MSCFH);
	sc.inletTemp.Assign(60, UOM.DegF);
	// Through TValue.ConvertTo(uom, atmPress), 300 psig against this 14.7 psia becomes 314.7 psia,
	// where the standard atmosphere would give 314.696.
	sc.atmPress.Assign(14.7, UOM.PSIA);
	sd.caseData.Add(sc);
}
// This constructor takes the connection directly. When opened, this OleDbConnection loads the
// script named in Data Source, and messages comes back through out.
ret = new CRegCalc(new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + script)).DoSizing(ref sd, out CalcMessageList messages);
// suitableValves?.Count prints as empty when the list is null.
Console.WriteLine("PFExpress sizing: {0}, {1} suitable valves, recommended {2} (Cg {3})", ret, sd.suitableValves?.Count, sd.selUpstreamValve.desc, sd.selUpstreamValve.cg);
foreach (CRegCalc.SizingCase sc in sd.caseData)
	Console.WriteLine("  case: Cg calc {0:F1} rec {1:F1}, max flow {2:F1} MSCFH, {3:F1} % open, noise {4:F1} dBA, velocity {5:F1}/{6:F1} ft/s, outlet {7:F1} F",
		sc.calcCg, sc.recCg, sc.maxFlow.value, sc.pctOpen, sc.noiseLevel.value, sc.velocity.value, sc.downstreamPipeVelocity.value, sc.outletTemp.value);
// AddMessage replaces null parameters with an empty array, so string.Join always gets an array
// here.
foreach (CalcMessage m in messages.GetWarnings())
	Console.WriteLine("  warning {0} (case {1})", m.msgId, string.Join(",", m.parameters));
foreach (CalcMessage m in messages.GetErrors())
	Console.WriteLine("  error {0} {1}", m.msgId, m.text);
