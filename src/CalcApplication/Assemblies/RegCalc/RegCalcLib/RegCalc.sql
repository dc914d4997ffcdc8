-- RegCalc product database: the tables that CRegCalc and CCalcCommon read, with a small sample catalog.
-- The valves below are a sample for trying the calculations, not a published catalog. Pipe dimensions
-- (ASME B36.10), pressure-temperature ratings (ASME B16.34, group 1.1) and fluid properties are published figures.
-- Ids are those of CRegCalc's and CCalcCommon's enums; ValSpeQ's own ids come through BECKERMOONEY_VALSPEQ_ID_MAP,
-- and the ValSpeQ (IXVAVAN_) twins of the PFExpress tables are views that translate them.

--********************************
--* Sizes, pipe data and ratings *
--********************************
CREATE TABLE VALVE_SIZE_M (VALVE_SIZE_ID INTEGER, VALVE_SIZE_IN REAL);
INSERT INTO VALVE_SIZE_M VALUES (1, 0.5), (2, 1), (3, 2), (4, 3), (5, 4), (6, 6), (7, 8), (8, 10), (9, 12);

-- SCHEDULE_ID: 1 = Sch 40, 2 = Sch 80.
CREATE TABLE PIPE_DATA_L (SIZE_ID INTEGER, SCHEDULE_ID INTEGER, OD_IN REAL, WALL_IN REAL, ID_IN REAL);
INSERT INTO PIPE_DATA_L VALUES
	(1, 1, 0.840, 0.109, 0.622), (1, 2, 0.840, 0.147, 0.546),
	(2, 1, 1.315, 0.133, 1.049), (2, 2, 1.315, 0.179, 0.957),
	(3, 1, 2.375, 0.154, 2.067), (3, 2, 2.375, 0.218, 1.939),
	(4, 1, 3.500, 0.216, 3.068), (4, 2, 3.500, 0.300, 2.900),
	(5, 1, 4.500, 0.237, 4.026), (5, 2, 4.500, 0.337, 3.826),
	(6, 1, 6.625, 0.280, 6.065), (6, 2, 6.625, 0.432, 5.761),
	(7, 1, 8.625, 0.322, 7.981), (7, 2, 8.625, 0.500, 7.625),
	(8, 1, 10.750, 0.365, 10.020), (8, 2, 10.750, 0.594, 9.562),
	(9, 1, 12.750, 0.406, 11.938), (9, 2, 12.750, 0.688, 11.374);

-- MATERIAL_ID 18 = WCB (carbon steel, group 1.1).
CREATE TABLE ASME_B16_34_RATING_L (RATING_CLASS_ID INTEGER, MATERIAL_ID INTEGER, TEMP_DEGF REAL, MAX_PRESS_PSIG REAL);
INSERT INTO ASME_B16_34_RATING_L VALUES
	(1, 18, -20, 285), (1, 18, 100, 285), (1, 18, 200, 260), (1, 18, 300, 230), (1, 18, 400, 200), (1, 18, 500, 170),
	(1, 18, 600, 140), (1, 18, 650, 125), (1, 18, 700, 110), (1, 18, 750, 95), (1, 18, 800, 80),
	(2, 18, -20, 740), (2, 18, 100, 740), (2, 18, 200, 680), (2, 18, 300, 655), (2, 18, 400, 635), (2, 18, 500, 605),
	(2, 18, 600, 570), (2, 18, 650, 550), (2, 18, 700, 530), (2, 18, 750, 505), (2, 18, 800, 410),
	(3, 18, -20, 1480), (3, 18, 100, 1480), (3, 18, 200, 1360), (3, 18, 300, 1310), (3, 18, 400, 1265), (3, 18, 500, 1205),
	(3, 18, 600, 1135), (3, 18, 650, 1100), (3, 18, 700, 1060), (3, 18, 750, 1015), (3, 18, 800, 825);

--*****************
--* ValSpeQ ids   *
--*****************
-- ID_TYPE: 8 UOM, 9 fluid state, 10 product family, 11 station type, 12 throttle plate style, 13 pipe size,
-- 14 pipe schedule, 15 tube material, 16 model, 17 fluid, 18 flow type.
CREATE TABLE BECKERMOONEY_VALSPEQ_ID_MAP (ID_TYPE INTEGER, CVRSPEQ_ID INTEGER, VALSPEQ_ID INTEGER);
INSERT INTO BECKERMOONEY_VALSPEQ_ID_MAP VALUES
	(8, 1, 101), (8, 2, 102), (8, 3, 103), (8, 4, 104), (8, 5, 111), (8, 6, 112), (8, 7, 113),
	(8, 8, 121), (8, 9, 122), (8, 10, 123), (8, 11, 124), (8, 12, 131), (8, 14, 133), (8, 17, 141),
	(9, 1, 11), (9, 2, 12),
	(10, 1, 21), (10, 2, 22),
	(11, 1, 31), (11, 2, 32), (11, 3, 33), (11, 4, 34),
	(12, 1, 41), (12, 2, 42), (12, 3, 43), (12, 4, 44), (12, 5, 45),
	(13, 1, 1), (13, 2, 2), (13, 3, 3), (13, 4, 4), (13, 5, 5), (13, 6, 6), (13, 7, 7), (13, 8, 8), (13, 9, 9),
	(14, 1, 40), (14, 2, 80),
	(15, 4, 814), (15, 5, 846), (15, 6, 740),
	(16, 1, 81), (16, 2, 82), (16, 3, 83), (16, 4, 84), (16, 9, 85),
	(17, 1, 51), (17, 2, 52), (17, 3, 53),
	(18, 1, 61), (18, 2, 62);

-- ValSpeQ's sizes share this calc's size ids.
CREATE VIEW VALVESIZE_M AS SELECT VALVE_SIZE_ID AS SIZE_ID, VALVE_SIZE_IN AS VALVE_SIZEIN FROM VALVE_SIZE_M;

CREATE TABLE VALVEMODEL_M (VALVE_MODEL_ID INTEGER, MIN_TEMP_F REAL, MAX_TEMP_F REAL);
INSERT INTO VALVEMODEL_M VALUES (81, -20, 150), (82, -20, 150), (83, -20, 150), (84, -20, 150), (85, -20, 150);

--**********
--* Fluids *
--**********
-- 1 natural gas (0.6 gravity, pseudo-critical point), 2 air, 3 water (vapor pressure at 60 deg F). FK = k / 1.4.
CREATE TABLE FLUID_M (FLUID_ID INTEGER, SPECIFIC_GRAVITY REAL, MOLECULAR_WEIGHT REAL, SPECIFIC_HEAT_RATIO REAL,
	VAPOR_PRESS_PSIA REAL, PRESS_CRIT_PSIA REAL, TEMP_CRIT_DEGF REAL, FK REAL);
INSERT INTO FLUID_M VALUES
	(1, 0.6, 17.38, 1.31, NULL, 672.5, -101.2, 0.936),
	(2, 1.0, 28.964, 1.40, NULL, 546.9, -221.3, 1.0),
	(3, 1.0, 18.015, 1.33, 0.2563, 3200.1, 705.1, NULL);
CREATE VIEW IXVAVAN_FLUID_M AS SELECT * FROM FLUID_M;

-- Compressibility at 60 deg F: Z = COEFF_1 p^4 + COEFF_2 p^3 + COEFF_3 p^2 + COEFF_4 p + COEFF_5, p in psia.
CREATE TABLE SUPERCOMP_FACTOR_S (FLUID_ID INTEGER, COEFF_1 REAL, COEFF_2 REAL, COEFF_3 REAL, COEFF_4 REAL, COEFF_5 REAL);
INSERT INTO SUPERCOMP_FACTOR_S VALUES (1, 0, 0, 2.4e-8, -1.6e-4, 1), (2, 0, 0, 0, -5e-6, 1);
CREATE VIEW IXVAVAN_SUPERCOMP_FACTOR_S AS SELECT * FROM SUPERCOMP_FACTOR_S;

--******************
--* Flexflo tubes  *
--******************
CREATE TABLE IXVAVAN_TUBE_MATERIAL_M (TUBE_MATERIAL_ID INTEGER, TUBE_MATERIAL_REF TEXT, MATERIAL_CODE TEXT,
	MATERIAL_CODE_MODEL80 TEXT, MAX_DP_PSI REAL, MAX_RATING_ID INTEGER);
INSERT INTO IXVAVAN_TUBE_MATERIAL_M VALUES
	(4, 'NITRILE_814', '814', 'N', 300, 2),
	(5, 'NITRILE_846', '846', 'M', 1000, 3),
	(6, 'HNBR_740', '740', 'H', 600, 2);
CREATE VIEW TUBE_MATERIAL_M AS
	SELECT TUBE_MATERIAL_ID, TUBE_MATERIAL_REF, MATERIAL_CODE, MATERIAL_CODE_MODEL80 FROM IXVAVAN_TUBE_MATERIAL_M;

-- PART_TYPE_ID 822 = tube; MATERIAL_ID is ValSpeQ's; temperatures in deg F.
CREATE TABLE PARTMATERIAL_L (MATERIAL_ID INTEGER, PART_TYPE_ID INTEGER, MIN_TEMP REAL, MAX_TEMP REAL);
INSERT INTO PARTMATERIAL_L VALUES (814, 822, -20, 150), (846, 822, -20, 150), (740, 822, -20, 250);

CREATE TABLE TUBE_MATERIAL_PRESSURE_CLASS_L (TUBE_MATERIAL_ID INTEGER, PRESSURE_CLASS_ID INTEGER);
INSERT INTO TUBE_MATERIAL_PRESSURE_CLASS_L VALUES (4, 1), (5, 2), (6, 1);
CREATE VIEW IXVAVAN_TUBE_MATERIAL_PRESSURE_CLASS_L AS SELECT * FROM TUBE_MATERIAL_PRESSURE_CLASS_L;

-- Tube expansion (opening) factor of the Model 900TE against pressure drop (psi), between MIN_DP and MAX_DP:
-- C1 dp^5 + C2 dp^4 + C3 dp^3 + C4 dp^2 + C5 dp + C6.
CREATE TABLE TUBE_EXPANSION_S (VALVE_SERIES_ID INTEGER, VALVE_SIZE_ID INTEGER, TUBE_CLASS_ID INTEGER,
	C1 REAL, C2 REAL, C3 REAL, C4 REAL, C5 REAL, C6 REAL, MIN_DP REAL, MAX_DP REAL);
INSERT INTO TUBE_EXPANSION_S VALUES
	(4, 3, 1, 0, 0, 0, -1.12e-5, 0.0056, 0.3, 5, 250), (4, 3, 2, 0, 0, 0, -1.944e-6, 0.002333, 0.3, 10, 600),
	(4, 4, 1, 0, 0, 0, -1.12e-5, 0.0056, 0.3, 5, 250), (4, 4, 2, 0, 0, 0, -1.944e-6, 0.002333, 0.3, 10, 600),
	(4, 5, 1, 0, 0, 0, -1.12e-5, 0.0056, 0.3, 5, 250), (4, 5, 2, 0, 0, 0, -1.944e-6, 0.002333, 0.3, 10, 600),
	(4, 6, 1, 0, 0, 0, -1.12e-5, 0.0056, 0.3, 5, 250), (4, 6, 2, 0, 0, 0, -1.944e-6, 0.002333, 0.3, 10, 600);
CREATE VIEW IXVAVAN_TUBE_EXPANSION_S AS SELECT * FROM TUBE_EXPANSION_S;

--***********
--* Valves  *
--***********
-- PRODUCT_FAMILY_ID 1 Ixvavan, 2 Flexflo. VALVE_SERIES_ID: ValveSeries. END_CONN_TYPE_ID 1 = RF flanged, 2 = RTJ flanged.
-- RATING_CLASS_ID 1/2/3 = ANSI 150/300/600. BODY_TYPE_ID 0 any, 2 N body (gas), 3 W body (liquid). MAX_Q in GPM.
-- NOISE_CODE: Fd code (A-G) and FL code (1 or 2). CG = C1 x CV.
CREATE TABLE PRODUCT_DATA_L (ID INTEGER, PRODUCT_FAMILY_ID INTEGER, VALVE_SERIES_ID INTEGER, INLET_SIZE_ID INTEGER,
	VALVE_SIZE_ID INTEGER, END_CONN_TYPE_ID INTEGER, RATING_CLASS_ID INTEGER, PERCENT_CAPACITY INTEGER, DESCRIPTION TEXT,
	STOCK_NO TEXT, MAX_P1 REAL, MAX_Q REAL, NOISE_CODE TEXT, BODY_MAT_ID INTEGER, PORT_TYPE_ID INTEGER, CV REAL, CG REAL,
	C1 REAL, XT REAL, FL REAL, FD REAL, MAX_DP_PSI REAL, BODY_TYPE_ID INTEGER, TUBE_TYPE_ID INTEGER, ORIFICE_SIZE_ID INTEGER);
INSERT INTO PRODUCT_DATA_L VALUES
	(1, 1, 1, 3, 3, 1, 1, 100, 'Flowgrid 2" ANSI 150 RF', 'FG-2-150-RF', 285, NULL, 'C1', 18, 1, 51.4, 1800, 35, 0.70, 0.90, 0.30, 285, 0, 0, 0),
	(2, 1, 1, 3, 3, 1, 2, 100, 'Flowgrid 2" ANSI 300 RF', 'FG-2-300-RF', 740, NULL, 'C1', 18, 1, 51.4, 1800, 35, 0.70, 0.90, 0.30, 740, 0, 0, 0),
	(3, 1, 1, 3, 3, 2, 3, 100, 'Flowgrid 2" ANSI 600 RTJ', 'FG-2-600-RTJ', 1480, NULL, 'C1', 18, 1, 51.4, 1800, 35, 0.70, 0.90, 0.30, 1480, 0, 0, 0),
	(4, 1, 1, 4, 4, 1, 2, 100, 'Flowgrid 3" ANSI 300 RF', 'FG-3-300-RF', 740, NULL, 'C1', 18, 1, 114.3, 4000, 35, 0.70, 0.90, 0.30, 740, 0, 0, 0),
	(5, 1, 1, 5, 5, 1, 2, 50, 'Flowgrid 4" ANSI 300 RF 50%', 'FG-4-300-RF-50', 740, NULL, 'B1', 18, 1, 100.0, 3500, 35, 0.70, 0.90, 0.30, 740, 0, 0, 0),
	(6, 1, 1, 5, 5, 1, 2, 100, 'Flowgrid 4" ANSI 300 RF', 'FG-4-300-RF', 740, NULL, 'C1', 18, 1, 200.0, 7000, 35, 0.70, 0.90, 0.30, 740, 0, 0, 0),
	(7, 1, 1, 6, 6, 1, 2, 100, 'Flowgrid 6" ANSI 300 RF', 'FG-6-300-RF', 740, NULL, 'D1', 18, 1, 414.3, 14500, 35, 0.70, 0.90, 0.30, 740, 0, 0, 0),
	(8, 1, 2, 3, 3, 1, 2, 100, 'Flowgrid Slam Shut 2" ANSI 300 RF', 'FGS-2-300-RF', 740, NULL, 'C1', 18, 1, 51.4, 1800, 35, 0.70, 0.90, 0.30, 740, 0, 0, 0),
	(9, 1, 2, 4, 4, 1, 2, 100, 'Flowgrid Slam Shut 3" ANSI 300 RF', 'FGS-3-300-RF', 740, NULL, 'C1', 18, 1, 114.3, 4000, 35, 0.70, 0.90, 0.30, 740, 0, 0, 0),
	(10, 1, 3, 3, 3, 1, 2, 100, 'FlowMax 2" ANSI 300 RF', 'FM-2-300-RF', 740, NULL, 'D2', 18, 1, 70.6, 2400, 34, 0.65, 0.85, 0.40, 740, 0, 0, 0),
	(11, 1, 3, 5, 5, 1, 2, 100, 'FlowMax 4" ANSI 300 RF', 'FM-4-300-RF', 740, NULL, 'D2', 18, 1, 264.7, 9000, 34, 0.65, 0.85, 0.40, 740, 0, 0, 0),
	(12, 1, 9, 3, 3, 1, 2, 100, 'Flowgrid NC 2" ANSI 300 RF', 'FGNC-2-300-RF', 740, NULL, 'B1', 18, 1, 48.6, 1700, 35, 0.70, 0.90, 0.30, 740, 0, 0, 0),
	(13, 1, 9, 5, 5, 1, 2, 100, 'Flowgrid NC 4" ANSI 300 RF', 'FGNC-4-300-RF', 740, NULL, 'B1', 18, 1, 185.7, 6500, 35, 0.70, 0.90, 0.30, 740, 0, 0, 0),
	(21, 2, 4, 3, 3, 1, 1, 100, 'Flexflo 900TE 2" ANSI 150', NULL, 285, 400, NULL, 18, 1, 60, 1800, 30, 0.60, 0.90, 0.45, 285, 0, 1, 0),
	(22, 2, 4, 3, 3, 1, 2, 100, 'Flexflo 900TE 2" ANSI 300', NULL, 740, 400, NULL, 18, 1, 60, 1800, 30, 0.60, 0.90, 0.45, 740, 0, 1, 0),
	(23, 2, 4, 3, 3, 1, 3, 100, 'Flexflo 900TE 2" ANSI 600', NULL, 1480, 400, NULL, 18, 1, 60, 1800, 30, 0.60, 0.90, 0.45, 1480, 0, 1, 0),
	(24, 2, 4, 4, 4, 1, 2, 100, 'Flexflo 900TE 3" ANSI 300', NULL, 740, 900, NULL, 18, 1, 130, 3900, 30, 0.60, 0.90, 0.45, 740, 0, 1, 0),
	(25, 2, 4, 5, 5, 1, 2, 50, 'Flexflo 900TE 4" ANSI 300 50%', NULL, 740, 750, NULL, 18, 1, 115, 3450, 30, 0.60, 0.90, 0.45, 740, 0, 1, 0),
	(26, 2, 4, 5, 5, 1, 2, 100, 'Flexflo 900TE 4" ANSI 300', NULL, 740, 1500, NULL, 18, 1, 230, 6900, 30, 0.60, 0.90, 0.45, 740, 0, 1, 0),
	(27, 2, 4, 6, 6, 1, 2, 100, 'Flexflo 900TE 6" ANSI 300', NULL, 740, 3500, NULL, 18, 1, 500, 15000, 30, 0.60, 0.90, 0.45, 740, 0, 1, 0),
	(31, 2, 5, 2, 2, 1, 2, 100, 'Flexflo 83 1" ANSI 300', NULL, 740, 100, NULL, 18, 1, 14, 420, 30, 0.60, 0.90, 0.45, 740, 0, 1, 0),
	(32, 2, 5, 3, 3, 1, 2, 100, 'Flexflo 83 2" ANSI 300', NULL, 740, 400, NULL, 18, 1, 55, 1650, 30, 0.60, 0.90, 0.45, 740, 0, 1, 0),
	(41, 2, 6, 5, 5, 1, 1, 100, 'Flexflo 80 4" ANSI 150 N body', NULL, 285, 1500, NULL, 18, 1, 200, 6000, 30, 0.60, 0.90, 0.45, 285, 2, 2, 0),
	(42, 2, 6, 5, 5, 1, 1, 100, 'Flexflo 80 4" ANSI 150 W body', NULL, 285, 1500, NULL, 18, 1, 200, 6000, 30, 0.60, 0.90, 0.45, 285, 3, 2, 0),
	(43, 2, 6, 6, 6, 1, 2, 100, 'Flexflo 80 6" ANSI 300 N body', NULL, 740, 3500, NULL, 18, 1, 450, 13500, 30, 0.60, 0.90, 0.45, 740, 2, 2, 0);

-- ValSpeQ's catalog: the models it knows (81-85), in its model ids.
CREATE VIEW IXVAVAN_PRODUCT_DATA_L AS
	SELECT P.ID, P.PRODUCT_FAMILY_ID, M.VALSPEQ_ID AS VALVE_SERIES_ID, P.INLET_SIZE_ID, P.VALVE_SIZE_ID,
		P.END_CONN_TYPE_ID, P.RATING_CLASS_ID, P.PERCENT_CAPACITY, P.DESCRIPTION, P.STOCK_NO, P.MAX_P1, P.MAX_Q, P.NOISE_CODE,
		P.BODY_MAT_ID, P.PORT_TYPE_ID, P.CV, P.CG, P.C1, P.XT, P.FL, P.FD, P.MAX_DP_PSI, P.BODY_TYPE_ID, P.TUBE_TYPE_ID, P.ORIFICE_SIZE_ID
	FROM PRODUCT_DATA_L P
		JOIN BECKERMOONEY_VALSPEQ_ID_MAP M ON M.ID_TYPE = 16 AND M.CVRSPEQ_ID = P.VALVE_SERIES_ID;

-- Default throttle plates (ValSpeQ model ids; THROTTLE_PLATE_STYLE_ID is ThrottlePlateStyle); a null class or port suits any.
CREATE TABLE IXVAVAN_VALVE_THROTTLE_PLATE_L (VALVE_SERIES_ID INTEGER, VALVE_SIZE_ID INTEGER, RATING_CLASS_ID INTEGER,
	PERCENT_CAPACITY INTEGER, PORT_TYPE_ID INTEGER, THROTTLE_PLATE_STYLE_ID INTEGER, RANK INTEGER);
INSERT INTO IXVAVAN_VALVE_THROTTLE_PLATE_L VALUES
	(81, 3, NULL, 100, NULL, 2, 1), (81, 3, NULL, 100, NULL, 1, 2), (81, 4, NULL, 100, NULL, 2, 1),
	(81, 5, NULL, 50, NULL, 3, 1), (81, 5, NULL, 100, NULL, 2, 1), (81, 6, NULL, 100, NULL, 2, 1),
	(82, 3, NULL, 100, NULL, 2, 1), (82, 4, NULL, 100, NULL, 2, 1),
	(83, 3, NULL, 100, NULL, 4, 1), (83, 5, NULL, 100, NULL, 4, 1),
	(85, 3, NULL, 100, NULL, 2, 1), (85, 5, NULL, 100, NULL, 2, 1);

-- Flowgrid NC noise controller stages (ValSpeQ model ids), and the stage share of the pressure drop (FS) by
-- opening (THETA, required over rated Cg) and DP/P1.
CREATE TABLE IXVAVAN_NOISECONTROLLER_DATA_L (VALVE_SERIES_ID INTEGER, INLET_SIZE_ID INTEGER, VALVE_SIZE_ID INTEGER,
	PORT_TYPE_ID INTEGER, SSP_CG REAL, SSP_C1 REAL, FD REAL, FL REAL);
INSERT INTO IXVAVAN_NOISECONTROLLER_DATA_L VALUES (85, 3, 3, 0, 5100, 30, 0.25, 0.90), (85, 5, 5, 0, 19500, 30, 0.25, 0.90);

CREATE TABLE IXVAVAN_NOISECONTROLLER_FS_S (THETA REAL, DPP1 REAL, FS REAL);
INSERT INTO IXVAVAN_NOISECONTROLLER_FS_S VALUES
	(0.25, 0.25, 0.18), (0.25, 0.50, 0.20), (0.25, 0.75, 0.23), (0.25, 1.00, 0.25),
	(0.50, 0.25, 0.22), (0.50, 0.50, 0.25), (0.50, 0.75, 0.28), (0.50, 1.00, 0.30),
	(0.75, 0.25, 0.27), (0.75, 0.50, 0.30), (0.75, 0.75, 0.33), (0.75, 1.00, 0.35),
	(1.00, 0.25, 0.32), (1.00, 0.50, 0.35), (1.00, 0.75, 0.38), (1.00, 1.00, 0.40);

--************
--* Messages *
--************
-- ERROR_MSG_ID is the CRegCalc message constant; SEVERITY_ID 1 error, 2 warning; ERROR_RANK orders them within a severity.
CREATE TABLE IXVAVAN_ERROR_MSG_M (ERROR_MSG_ID INTEGER, VALSPEQ_ID INTEGER, ERROR_RANK INTEGER, ERROR_MSG_REF TEXT);
INSERT INTO IXVAVAN_ERROR_MSG_M VALUES
	(1, 601, 3, 'No suitable valves were found for the given conditions.'),
	(2, 602, 4, 'No suitable relief valves were found for the given conditions.'),
	(3, 603, 1, 'The selected relief valve is no longer suitable: a recommended relief valve is selected.'),
	(4, 604, 1, 'Liquid sizing is not available for Ixvavan regulators.'),
	(5, 605, 10, 'CASE %0: Mach number exceeded: the noise level cannot be calculated.'),
	(6, 606, 11, 'CASE %0: Outlet temperature below 32 deg F: possible valve icing.'),
	(7, 607, 5, 'CASE %0: Calculated Cg/Cv exceeds the station Cg/Cv.'),
	(8, 608, 6, 'CASE %0: Station Cg/Cv is less than the recommended Cg/Cv.'),
	(9, 609, 2, 'No pressure case has valid input values.'),
	(10, 610, 7, 'CASE %0: Pressure drop exceeds the valve maximum pressure drop.'),
	(11, 611, 12, 'CASE %0: Inlet temperature is outside the valve temperature range.'),
	(12, 612, 13, 'CASE %0: Pressure drop exceeds the tube maximum pressure drop.'),
	(13, 613, 14, 'CASE %0: Inlet temperature is outside the tube temperature range.'),
	(14, 614, 15, 'CASE %0: Required relief Cg/Cv exceeds the selected relief valve Cg/Cv.'),
	(15, 615, 16, 'CASE %0: Relief pressure drop exceeds the relief valve maximum pressure drop.'),
	(16, 616, 17, 'CASE %0: Inlet temperature is outside the relief valve temperature range.'),
	(17, 617, 18, 'CASE %0: Relief pressure drop exceeds the tube maximum pressure drop.'),
	(18, 618, 19, 'The tube material is not recommended for the valve pressure class.'),
	(19, 619, 20, 'The tube material is not recommended for the relief valve pressure class.'),
	(20, 620, 3, 'CASE %0: Inlet pressure must be greater than the relief set pressure.'),
	(21, 621, 4, 'CASE %0: Relief outlet pressure must be less than the relief set pressure.'),
	(22, 622, 2, 'CASE %0: Inlet pressure must be greater than outlet pressure.'),
	(23, 623, 21, 'CASE %0: Valve outlet velocity is too high.'),
	(24, 624, 22, 'CASE %0: Downstream pipe velocity is too high.'),
	(25, 625, 9, 'CASE %0: Maximum flow exceeds the valve maximum flow.'),
	(26, 626, 8, 'CASE %0: Inlet pressure exceeds the valve maximum inlet pressure.'),
	(27, 627, 23, 'No suitable valve has the preferred end connection.');

CREATE TABLE ERROR_M (ERROR_NO INTEGER, SEVERITY_ID INTEGER);
INSERT INTO ERROR_M SELECT VALSPEQ_ID, CASE WHEN ERROR_MSG_ID IN (1, 2, 4, 9) THEN 1 ELSE 2 END FROM IXVAVAN_ERROR_MSG_M;
