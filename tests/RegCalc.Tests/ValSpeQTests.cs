/*
 * Drives CRegCalc's ValSpeQ selection and sizing calls, which take and fill plain integer ids and
 * doubles held in one structure. Each calc is built without a connection and pointed at
 * RegCalc.sql through SetDataSource. Both calls return 0 and report problems in iErrorID and
 * sErrorMessage. A data source that cannot be read makes them return -1 instead.
 */
using System;
using Xunit;

namespace RegCalc.Tests
{
	// ValSpeQ's calls, in its own ids: PSIG 102, PSIA 101, deg F 111, MSCFH 124, GPM 123, ft/s 141, inch 131, meter 133;
	// Ixvavan 21, Flexflo 22; gas 11, liquid 12; natural gas 51, water 53; single 31, single with relief 32, monitor 33.
	public class ValSpeQTests
	{
		/// <summary>
		/// Uses the parameterless constructor plus SetDataSource rather than passing a connection
		/// in.
		/// </summary>
		private static CRegCalc NewCalc()
		{
			CRegCalc calc = new CRegCalc();
			calc.SetDataSource(CalcCommonTests.Script);
			return calc;
		}

		private static CRegCalc.ValSpeQIxvavanSelectionData Selection()
		{
			// A gas Ixvavan valve for drops of 100 to 240 psi, inlet up to 300 psig, 40 to 60 deg
			// F, and a recommended Cg of 400 to 700.
			return new CRegCalc.ValSpeQIxvavanSelectionData()
			{
				iProductFamilyID = 21, iFluidType = 11, iPressureUOM = 102, iTempUOM = 111, iCapacityUOM = 136, iAtmPressureUOM = 101,
				dAtmPressure = 14.7, dMinDeltaP = 100, dMaxDeltaP = 240, dMaxInletPress = 300, dMinInletTemp = 40, dMaxInletTemp = 60,
				dMinRecommendedCgCv = 400, dMaxRecommendedCgCv = 700
			};
		}

		// Natural gas, 200 MSCFH from 300 to 60 psig at 60 deg F, through the 2" ANSI 300 Flowgrid (Cg 1800, C1 35).
		private static CRegCalc.ValSpeQIxvavanSizingData Sizing()
		{
			// The OD and wall pairs are those of 2 inch and 4 inch schedule 40 pipe.
			return new CRegCalc.ValSpeQIxvavanSizingData()
			{
				iStationTypeID = 31, iProductFamilyID = 21, iWorkerPosition = 1, iUpstreamRecID = 2, iUpstreamThrottlePlateStyleID = 42,
				iInletPipeSizeID = 3, iInletPipeScheduleID = 40, dInletPipeOD = 2.375, dInletPipeWall = 0.154,
				iOutletPipeSizeID = 5, iOutletPipeScheduleID = 40, dOutletPipeOD = 4.5, dOutletPipeWall = 0.237,
				iInterStagePipeSizeID = 5, iInterStagePipeScheduleID = 40, dInterStagePipeOD = 4.5, dInterStagePipeWall = 0.237,
				dCapacityFactor = 100, dDistanceToObserver = 3, iDistanceUOM = 133, dFlowRate = 200, dInletPressure = 300, dOutletPressure = 60,
				dInletTemp = 60, dAtmPressure = 14.7, iFluidTypeID = 11, iFluidID = 51, iFlowUOM = 124, iPressureUOM = 102, iTempUOM = 111,
				iVelocityUOM = 141, iPipeValveSizeUOM = 131, iCapacityUOM = 136, iAtmPressureUOM = 101
			};
		}

		[Fact]
		public void SelectionPicksTheSmallestSuitableValveAndItsThrottlePlate()
		{
			CRegCalc.ValSpeQIxvavanSelectionData sel = Selection();
			// With a monitor, the second valve and plate fields are filled as well, here with the
			// same valve and plate.
			sel.iHasMonitor = 1;
			Assert.Equal(0, NewCalc().ValSpeQIxvavanSelection(ref sel));
			// The 2" ANSI 150 Flowgrid (id 1) is rated below 300 psig.
			Assert.Equal(2, sel.iRecId);
			Assert.Equal(2, sel.iRecId2);
			Assert.Equal(42, sel.iThrottlePlateId);
			Assert.Equal(42, sel.iThrottlePlateId2);
			Assert.Equal(0, sel.iErrorID);
		}

		[Fact]
		public void SelectionWithNoSuitableValveGivesTheError()
		{
			CRegCalc.ValSpeQIxvavanSelectionData sel = Selection();
			sel.dMaxInletPress = 2000;
			// Finding no suitable valve still returns 0; the outcome is reported in the error
			// fields.
			Assert.Equal(0, NewCalc().ValSpeQIxvavanSelection(ref sel));
			Assert.Equal(0, sel.iRecId);
			Assert.Equal(601, sel.iErrorID);
			Assert.Equal("No suitable valves were found for the given conditions.", sel.sErrorMessage);

			CRegCalc calc = new CRegCalc();
			calc.SetDataSource("missing.sql");
			sel = Selection();
			// A script that cannot be read returns -1, and the message names the file.
			Assert.Equal(-1, calc.ValSpeQIxvavanSelection(ref sel));
			Assert.Contains("missing.sql", sel.sErrorMessage);
		}

		[Fact]
		public void SelectionByEndConnectionUnitsAndFlexfloTubeMaterial()
		{
			CRegCalc.ValSpeQIxvavanSelectionData sel = Selection();
			sel.iPrefEndConnection = 2;
			sel.iPressureUOM = 104;
			sel.dMaxInletPress = 2000;      // kPa: 275.4 psig
			NewCalc().ValSpeQIxvavanSelection(ref sel);
			// Preferred end connection 2 leads to id 3 instead of id 2.
			Assert.Equal(3, sel.iRecId);

			sel = Selection();
			sel.iPrefEndConnection = 3;
			NewCalc().ValSpeQIxvavanSelection(ref sel);
			// With end connection 3 no record is selected, and the error id is 627.
			Assert.Equal(0, sel.iRecId);
			Assert.Equal(627, sel.iErrorID);

			// Flexflo 900TE by Cv: Nitrile 846 for ANSI 600, else Nitrile 814 (ValSpeQ's material ids).
			sel = Selection();
			sel.iProductFamilyID = 22;
			sel.iFluidType = 12;
			sel.iCapacityUOM = 135;
			sel.dMaxRecommendedCgCv = 50;
			NewCalc().ValSpeQIxvavanSelection(ref sel);
			// Liquid Flexflo by Cv up to 50: id 22 with tube 814 at 300 psig, and id 23 with tube
			// 846 at 800 psig.
			Assert.Equal(22, sel.iRecId);
			Assert.Equal(814, sel.iTubeMatlId);
			sel.dMaxInletPress = 800;
			NewCalc().ValSpeQIxvavanSelection(ref sel);
			Assert.Equal(23, sel.iRecId);
			Assert.Equal(846, sel.iTubeMatlId);
		}

		[Fact]
		public void SizingSingleGasStation()
		{
			CRegCalc.ValSpeQIxvavanSizingData vs = Sizing();
			Assert.Equal(0, NewCalc().ValSpeQIxvavanSizing(ref vs));
			// Critical flow: Cg = Q / (P1 sqrt(520 / (G T1))) = 200000 / (314.7 x 1.2914).
			Assert.Equal(492.1, vs.dCalculatedCgCv, 1);
			Assert.Equal(492.1, vs.dRecommendedCgCv, 1);
			Assert.Equal(1800, vs.dEffectiveStationCgCv);
			// 61 is the flow condition reported for this critical case, and dP/P1 = 240 / 314.7 =
			// 0.7626.
			Assert.Equal(61, vs.iFlowConditionID);
			Assert.Equal(0.7626, vs.dDPP1, 4);
			// 1800 x 314.7 x 1.2914 / 1000 = 731.5, and 492.1 / 1800 = 27.3 % open.
			Assert.Equal(731.5, vs.dMaxFlow, 1);
			Assert.Equal(492.1 / 18, vs.dPctOpen, 1);
			Assert.InRange(vs.dNoiseLevelActual, 20, 120);
			// Noise at 1 m is higher than at the 3 m observer.
			Assert.True(vs.dNoiseLevel1m > vs.dNoiseLevelActual);
			Assert.Equal(500.7, vs.dOutletVelocity, 1);
			Assert.Equal(123.6, vs.dDownstreamVelocity, 1);
			Assert.Equal(44, vs.dOutletTemp, 6);
			Assert.True(vs.dUpstreamRecDiameter > 0);
			Assert.Equal(0, vs.iErrorID);
		}

		[Fact]
		public void SizingWithOutletAboveInletGivesTheWarning()
		{
			CRegCalc.ValSpeQIxvavanSizingData vs = Sizing();
			vs.dOutletPressure = 400;
			Assert.Equal(0, NewCalc().ValSpeQIxvavanSizing(ref vs));
			// Outlet pressure above inlet still returns 0, with error 622 and no Cg calculated.
			Assert.Equal(622, vs.iErrorID);
			Assert.Equal("Inlet pressure must be greater than outlet pressure.", vs.sErrorMessage);
			Assert.Equal(0, vs.dCalculatedCgCv);
		}

		[Fact]
		public void SizingStationTypes()
		{
			// No valve: the preliminary sizing, the calculated Cg alone.
			CRegCalc.ValSpeQIxvavanSizingData vs = Sizing();
			vs.iUpstreamRecID = 0;
			Assert.Equal(0, NewCalc().ValSpeQIxvavanSizing(ref vs));
			Assert.Equal(492.1, vs.dCalculatedCgCv, 1);
			// With no valve selected, the max flow is the asked flow itself.
			Assert.Equal(200, vs.dMaxFlow, 6);

			// Monitor, Flowgrid NC worker upstream: interstage pressure and noise through the controller stages.
			vs = Sizing();
			vs.iStationTypeID = 33;
			vs.iUpstreamRecID = 12;
			vs.iDownstreamRecID = 2;
			vs.iDownstreamThrottlePlateStyleID = 42;
			Assert.Equal(0, NewCalc().ValSpeQIxvavanSizing(ref vs));
			Assert.InRange(vs.dInterstagePressure, 60, 300);
			// Cg 1700 and Cg 1800 in series combine to 1 / sqrt(1/1700^2 + 1/1800^2) = 1235.9.
			Assert.Equal(Math.Sqrt(1 / (1 / 1700.0 / 1700 + 1 / 1800.0 / 1800)), vs.dEffectiveStationCgCv, 6);
			Assert.InRange(vs.dNoiseLevelActual, 10, 120);
			Assert.True(vs.dMaxFlow > 200);

			// Single with relief set at 100 psig, 10 % safety: the relief passes the station's max flow.
			vs = Sizing();
			vs.iStationTypeID = 32;
			vs.dReliefSetPressure = 100;
			vs.dReliefSafetyFactor = 10;
			Assert.Equal(0, NewCalc().ValSpeQIxvavanSizing(ref vs));
			// The required relief Cg passes the max flow at 114.7 psia, plus 10 %.
			Assert.Equal(vs.dMaxFlow * 1000 / (114.7 * 1.2914) * 1.1, vs.dReqReliefCgCv, 1.0);
			Assert.True(vs.dReliefRecDiameter > 0);
		}

		[Fact]
		public void SizingFlexfloLiquidAndCvUnits()
		{
			// Water, 200 GPM from 150 to 50 psig through the 2" ANSI 300 900TE (Cv 60) with a Nitrile 814 tube.
			CRegCalc.ValSpeQIxvavanSizingData vs = Sizing();
			vs.iProductFamilyID = 22;
			vs.iFluidTypeID = 12;
			vs.iFluidID = 53;
			vs.iFlowUOM = 123;
			vs.dInletPressure = 150;
			vs.dOutletPressure = 50;
			vs.iUpstreamRecID = 22;
			vs.iUpstreamTubeMatlID = 814;
			vs.iCapacityUOM = 135;
			Assert.Equal(0, NewCalc().ValSpeQIxvavanSizing(ref vs));
			// Tube class 1 at 100 psi: 0.3 + 0.0056 x 100 - 1.12e-5 x 100^2.
			Assert.Equal(0.748, vs.dTubeExpansionFactor, 6);
			// 200 / 0.748 / 10 = 26.74 Cv, which is 44.6 % of the 900TE's Cv of 60.
			Assert.Equal(200 / 0.748 / 10, vs.dCalculatedCgCv, 6);
			Assert.Equal(60, vs.dEffectiveStationCgCv);
			Assert.Equal(vs.dCalculatedCgCv / 60 * 100, vs.dPctOpen, 6);

			// Ixvavan asked in Cv: Cg over C1.
			vs = Sizing();
			vs.iCapacityUOM = 135;
			Assert.Equal(0, NewCalc().ValSpeQIxvavanSizing(ref vs));
			// 492.1 / 35 = 14.06, and 1800 / 35 = 51.43.
			Assert.Equal(492.1 / 35, vs.dCalculatedCgCv, 2);
			Assert.Equal(1800.0 / 35, vs.dEffectiveStationCgCv, 6);
		}
	}
}
