-- Reference rows of Data\GrowthCurve.sdf.

-- The database version that startup requires: 2.0.0.0.
INSERT INTO GCSYS VALUES (1000, 2, 0, 0, 0);
