/*
 * Runs CRegCalc.DoSizing on SizingData built by the Sizing helper. It then checks the suitable and
 * selected valves, each case's computed results, and the warnings or errors reported. Preliminary
 * runs fill the suitable-valve lists and pick valves. An update run takes the chosen valves and
 * case data from an earlier run and recomputes the cases. A return of 0 means success, possibly
 * with warnings; -1 comes with the error messages.
 */
using System;
using System.Collections;
using System.Data.OleDb;
using Xunit;
using static CalcCommon.CCalcCommon;

namespace RegCalc.Tests
{
	public class PFExpressTests
	{
		// Cases of inlet and outlet pressure (psig) and flow, at 60 deg F.
		private static CRegCalc.SizingData Sizing(CRegCalc.IxvavanProductFamily productFamily, int fluidId, UOM flowUOM, CRegCalc.StationType statType, params double[][] cases)
		{
			// Fluid id 3 is sized as a liquid and every other id as a gas; every case also gets a
			// 14.7 psia atmosphere and a 0 psig relief outlet.
			CRegCalc.SizingData sd = new CRegCalc.SizingData()
			{
				sizingType = CRegCalc.SizingType.Preliminary, productFamily = productFamily, statType = statType,
				fluidData = new FluidData() { fluidId = fluidId, fluidState = fluidId == 3 ? FluidState.Liquid : FluidState.Gas },
				workerPosition = CRegCalc.WorkerPosition.Upstream, defaultInterstagePressFlag = true, throtStyle = CRegCalc.ThrottlePlateStyle.DrilledHole,
				inletPipeData = new PipeData() { sizeId = 3, scheduleId = 1 }, outletPipeData = new PipeData() { sizeId = 5, scheduleId = 1 },
				interstagePipeData = new PipeData() { sizeId = 5, scheduleId = 1 }, velUnits = UOM.FTPERSEC, caseData = new ArrayList()
			};
			// Noise is asked for at 3 m, and relief stations relieve at 100 psig with a 10 %
			// safety factor.
			sd.noiseDistance.Assign(3, UOM.METER);
			sd.reliefSetPressure.Assign(100, UOM.PSIG);
			sd.reliefSafetyFactorPct = 10;
			foreach (double[] c in cases)
			{
				CRegCalc.SizingCase sc = new CRegCalc.SizingCase();
				sc.inletPress.Assign(c[0], UOM.PSIG);
				sc.outletPress.Assign(c[1], UOM.PSIG);
				sc.flowRate.Assign(c[2], flowUOM);
				sc.inletTemp.Assign(60, UOM.DegF);
				sc.atmPress.Assign(14.7, UOM.PSIA);
				sc.reliefOutletPress.Assign(0, UOM.PSIG);
				sd.caseData.Add(sc);
			}
			return sd;
		}

		private static CRegCalc.SizingData GasSizing(CRegCalc.StationType statType)
		{
			// Two gas cases: 200 MSCFH from 300 to 60 psig, and 150 MSCFH from 150 to 60 psig.
			return Sizing(CRegCalc.IxvavanProductFamily.Ixvavan, 1, UOM.MSCFH, statType, new double[] { 300, 60, 200 }, new double[] { 150, 60, 150 });
		}

		private static int DoSizing(ref CRegCalc.SizingData sd, out CalcMessageList messages)
		{
			// Each call gets a new calc and a new connection, so no state carries from one run to
			// the next.
			CRegCalc calc = new CRegCalc(new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + CalcCommonTests.Script));
			return calc.DoSizing(ref sd, out messages);
		}

		private static int[] Ids(ArrayList valves)
		{
			return Array.ConvertAll(valves.ToArray(), v => ((CRegCalc.ValveData)v).recId);
		}

		private static int[] Ids(CalcMessage[] messages)
		{
			return Array.ConvertAll(messages, m => m.msgId);
		}

		[Fact]
		public void PreliminarySingleGasStation()
		{
			CRegCalc.SizingData sd = GasSizing(CRegCalc.StationType.Single);
			Assert.Equal(0, DoSizing(ref sd, out CalcMessageList messages));
			Assert.False(messages.HasWarnings());
			// By series, size, percent capacity, Cg and class; the 2" ANSI 150 (id 1) is rated below 300 psig.
			Assert.Equal(new[] { 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 }, Ids(sd.suitableValves));
			Assert.Equal(2, sd.selUpstreamValveId);
			// 1800 is the Cg of the selected valve, id 2.
			Assert.Equal(1800, sd.effStationCg);

			CRegCalc.SizingCase c1 = (CRegCalc.SizingCase)sd.caseData[0];
			// With P1 = 314.7 psia, Cg = 200000 / (314.7 x 1.2914) = 492.1. At Cg 1800 the max
			// flow is 1800 x 314.7 x 1.2914 / 1000 = 731.5 MSCFH, and the opening is 492.1 / 1800
			// = 27.3 %.
			Assert.Equal(492.1, c1.calcCg, 1);
			Assert.Equal(731.5, c1.maxFlow.value, 1);
			Assert.Equal(UOM.MSCFH, (UOM)c1.maxFlow.uomId);
			Assert.Equal(27.3, c1.pctOpen, 1);
			Assert.InRange(c1.noiseLevel.value, 20, 120);
			Assert.Equal(500.7, c1.velocity.value, 1);
			Assert.Equal(44, c1.outletTemp.value, 6);
			CRegCalc.SizingCase c2 = (CRegCalc.SizingCase)sd.caseData[1];
			Assert.Equal(CRegCalc.FlowType.Subcritical, c2.flowType);
			// The second case has less inlet pressure, so it needs more Cg for less flow, and its
			// max flow is lower.
			Assert.True(c2.calcCg > c1.calcCg && c2.maxFlow.value < c1.maxFlow.value);

			// No observer distance: no noise level, with the throttle plate style set.
			sd = GasSizing(CRegCalc.StationType.Single);
			// An unassigned distance leaves the noise level unassigned.
			sd.noiseDistance = new TValue();
			Assert.Equal(0, DoSizing(ref sd, out messages));
			Assert.False(((CRegCalc.SizingCase)sd.caseData[0]).noiseLevel.Assigned());
		}

		[Fact]
		public void PreliminaryMonitorAndReliefStations()
		{
			CRegCalc.SizingData sd = GasSizing(CRegCalc.StationType.Monitor);
			Assert.Equal(0, DoSizing(ref sd, out CalcMessageList messages));
			Assert.Equal(2, sd.selDownstreamValveId);
			// Two Cg 1800 valves in series give 1800 / sqrt(2) = 1272.8, so the opening becomes
			// 492.1 / 1272.8 = 38.7 %.
			Assert.Equal(1800 / Math.Sqrt(2), sd.effStationCg, 6);
			CRegCalc.SizingCase c1 = (CRegCalc.SizingCase)sd.caseData[0];
			Assert.InRange(c1.interstagePress.value, 60, 300);
			Assert.Equal(492.1 / (1800 / Math.Sqrt(2)) * 100, c1.pctOpen, 1);

			sd = GasSizing(CRegCalc.StationType.SingleWithRelief);
			Assert.Equal(0, DoSizing(ref sd, out messages));
			// Relief Cg for the regulator's max flow from the set pressure to atmosphere, plus 10 %: the 4" Flowgrid.
			Assert.Equal(new[] { 6, 7, 11, 13 }, Ids(sd.suitableReliefValves));
			Assert.Equal(6, sd.selReliefValveId);
			c1 = (CRegCalc.SizingCase)sd.caseData[0];
			// 114.7 is the 100 psig set pressure in psia: 731.5 x 1000 / (114.7 x 1.2914) x 1.1 is
			// about 5432.
			Assert.Equal(c1.maxFlow.value * 1000 / (114.7 * 1.2914) * 1.1, c1.calcReliefCg, 1.0);
		}

		[Fact]
		public void PreliminaryFlexfloStockNumbersAndTubeChecks()
		{
			CRegCalc.SizingData sd = Sizing(CRegCalc.IxvavanProductFamily.Flexflo, 3, UOM.GPM, CRegCalc.StationType.Single, new double[] { 150, 50, 200 });
			// Water at 200 GPM from 150 to 50 psig.
			sd.tubeMatId = (int)CRegCalc.TubeMat.Nitrile_814;
			Assert.Equal(0, DoSizing(ref sd, out CalcMessageList messages));
			Assert.Equal(21, sd.selUpstreamValveId);
			Assert.Equal("11559L2A814N", sd.selUpstreamValve.stockNo);
			Assert.Contains("11544M2A814N", Array.ConvertAll(sd.suitableValves.ToArray(), v => ((CRegCalc.ValveData)v).stockNo));
			Assert.Contains("11564WHN-040", Array.ConvertAll(sd.suitableValves.ToArray(), v => ((CRegCalc.ValveData)v).stockNo));
			CRegCalc.SizingCase c1 = (CRegCalc.SizingCase)sd.caseData[0];
			// The 100 psi drop gives a tube factor of 0.748, and the applied Cv is 200 / 0.748 /
			// 10 = 26.7, where 10 is the square root of that drop.
			Assert.Equal(0.748, c1.tubeExpFactor, 6);
			Assert.Equal(200 / 0.748 / 10, c1.appCv, 6);
			// Max flow exceeded is the only warning expected.
			Assert.Equal(new[] { CRegCalc.WARN_MAX_FLOW_EXCEEDED }, Ids(messages.GetWarnings()));

			// Gas from 800 psig: only ANSI 600 bodies, above the Nitrile 814 tube's class and pressure drop, and cooled below 32 deg F.
			sd = Sizing(CRegCalc.IxvavanProductFamily.Flexflo, 1, UOM.MSCFH, CRegCalc.StationType.Single, new double[] { 800, 60, 200 });
			sd.tubeMatId = (int)CRegCalc.TubeMat.Nitrile_814;
			Assert.Equal(0, DoSizing(ref sd, out messages));
			Assert.Equal("11559H2A814N", sd.selUpstreamValve.stockNo);
			// The three warnings are expected in exactly this order.
			Assert.Equal(new[] { CRegCalc.WARN_POSSIBLE_VALVE_ICING, CRegCalc.WARN_DP_EXCEEDS_MAX_TUBE_DP, CRegCalc.WARN_TUBE_MAT_NOT_REC_FOR_VALVE_CLASS }, Ids(messages.GetWarnings()));

			// Critical gas flow through a part-open tube (0.748): the Cv sized for the flow passes that flow again.
			sd = Sizing(CRegCalc.IxvavanProductFamily.Flexflo, 1, UOM.MSCFH, CRegCalc.StationType.Single, new double[] { 100, 0, 50 });
			sd.tubeMatId = (int)CRegCalc.TubeMat.Nitrile_814;
			Assert.Equal(0, DoSizing(ref sd, out messages));
			c1 = (CRegCalc.SizingCase)sd.caseData[0];
			Assert.Equal(CRegCalc.FlowType.Critical, c1.flowType);
			Assert.Equal(0.748, c1.tubeExpFactor, 6);
			// The max flow times the opening gives back the 50 MSCFH that was asked for.
			Assert.Equal(50, c1.maxFlow.value * c1.pctOpen / 100, 6);

			// A relief station with no tube material, and a tube material the tube table lacks.
			sd = Sizing(CRegCalc.IxvavanProductFamily.Flexflo, 1, UOM.MSCFH, CRegCalc.StationType.SingleWithRelief, new double[] { 300, 60, 200 });
			Assert.Equal(0, DoSizing(ref sd, out messages));
			// With no tube material set, the relief station selects valve 26 and raises no
			// warning; HNBR 744 brings the class warning instead.
			Assert.Equal(26, sd.selReliefValveId);
			Assert.False(messages.HasWarnings());
			sd = Sizing(CRegCalc.IxvavanProductFamily.Flexflo, 1, UOM.MSCFH, CRegCalc.StationType.SingleWithRelief, new double[] { 300, 60, 200 });
			sd.tubeMatId = (int)CRegCalc.TubeMat.HNBR_744;
			Assert.Equal(0, DoSizing(ref sd, out messages));
			Assert.Contains(CRegCalc.WARN_TUBE_MAT_NOT_REC_FOR_VALVE_CLASS, Ids(messages.GetWarnings()));
		}

		[Fact]
		public void UpdateWithTheSelectedValves()
		{
			CRegCalc.SizingData prelim = GasSizing(CRegCalc.StationType.SingleWithRelief);
			// This preliminary run supplies the case data and the valves that the update below
			// reuses.
			DoSizing(ref prelim, out CalcMessageList messages);

			// The 3" Flowgrid in place of the recommended 2", and a 2" relief valve that no longer suits its max flow.
			CRegCalc.SizingData sd = GasSizing(CRegCalc.StationType.SingleWithRelief);
			sd.sizingType = CRegCalc.SizingType.Update;
			// The update shares the preliminary run's case list, and its results are written into
			// that same list.
			sd.caseData = prelim.caseData;
			// Index 2 of the suitable list is the 3" Flowgrid with Cg 4000, and the 2" regulator
			// is put in as the relief valve.
			sd.selUpstreamValve = (CRegCalc.ValveData)prelim.suitableValves[2];
			sd.selReliefValve = prelim.selUpstreamValve;
			Assert.Equal(0, DoSizing(ref sd, out messages));
			// An update run fills no suitable-valve list.
			Assert.Null(sd.suitableValves);
			Assert.Equal(4000, sd.effStationCg);
			CRegCalc.SizingCase c1 = (CRegCalc.SizingCase)sd.caseData[0];
			// 492.1 / 4000 = 12.3 % open, and the max flow scales with Cg: 731.5 x 4000 / 1800 =
			// 1625.6.
			Assert.Equal(492.1 / 40, c1.pctOpen, 1);
			Assert.Equal(731.5 * 4000 / 1800, c1.maxFlow.value, 1.0);
			// The unsuitable relief valve raises this warning and is replaced by id 7.
			Assert.Equal(new[] { CRegCalc.WARN_CURRENT_RV_NOT_GOOD }, Ids(messages.GetWarnings()));
			Assert.Equal(7, sd.selReliefValveId);

			// A relief valve that still suits stays.
			sd.selReliefValve = (CRegCalc.ValveData)sd.suitableReliefValves[0];
			Assert.Equal(0, DoSizing(ref sd, out messages));
			Assert.Equal(sd.selReliefValve.recId, sd.selReliefValveId);
			Assert.False(messages.HasWarnings());
		}

		[Fact]
		public void ErrorsReturnMinusOneWithTheMessage()
		{
			CRegCalc.SizingData sd = Sizing(CRegCalc.IxvavanProductFamily.Ixvavan, 1, UOM.MSCFH, CRegCalc.StationType.Single, new double[] { 300, 60, 0 });
			// A zero flow leaves no valid input case.
			Assert.Equal(-1, DoSizing(ref sd, out CalcMessageList messages));
			Assert.Equal(new[] { CRegCalc.ERR_NO_VALID_INPUT_VALS }, Ids(messages.GetErrors()));

			sd = Sizing(CRegCalc.IxvavanProductFamily.Ixvavan, 3, UOM.GPM, CRegCalc.StationType.Single, new double[] { 150, 50, 200 });
			Assert.Equal(-1, DoSizing(ref sd, out messages));
			// Liquid sizing is refused for the Ixvavan family.
			Assert.Equal(new[] { CRegCalc.ERR_LIQ_SIZING_NA_FOR_IXVAVAN }, Ids(messages.GetErrors()));

			sd = Sizing(CRegCalc.IxvavanProductFamily.Ixvavan, 1, UOM.MSCFH, CRegCalc.StationType.Single, new double[] { 300, 60, 20000 });
			Assert.Equal(-1, DoSizing(ref sd, out messages));
			Assert.Equal(new[] { CRegCalc.ERR_NO_SUITABLE_VALVES }, Ids(messages.GetErrors()));
			// When no valve suits, the list is empty rather than null.
			Assert.Empty(sd.suitableValves);
			// A relief station whose regulator finds no valve gets the same error alone.
			sd = Sizing(CRegCalc.IxvavanProductFamily.Ixvavan, 1, UOM.MSCFH, CRegCalc.StationType.SingleWithRelief, new double[] { 300, 60, 20000 });
			Assert.Equal(-1, DoSizing(ref sd, out messages));
			Assert.Equal(new[] { CRegCalc.ERR_NO_SUITABLE_VALVES }, Ids(messages.GetErrors()));
		}
	}
}
