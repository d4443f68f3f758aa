-- The tables of Data\GrowthCurve.sdf, with the columns, types and keys that the DALs use.
-- uniqueidentifier, datetime, tinyint, smallint, int and float come back as Guid, DateTime,
-- Byte, Int16, Int32 and Double, as the code casts them.

CREATE TABLE GCSYS (
    GC_iId int NOT NULL PRIMARY KEY,
    GC_iMainVersion int NOT NULL,
    GC_iMinVersion int NOT NULL,
    GC_iBuildVersion int NOT NULL,
    GC_iRevisions int NOT NULL
);

CREATE TABLE Children (
    chi_uId uniqueidentifier NOT NULL PRIMARY KEY,
    chi_sNumber nvarchar(20) COLLATE NOCASE,
    chi_sFirstName nvarchar(20) COLLATE NOCASE,
    chi_sLastName nvarchar(20) NOT NULL COLLATE NOCASE,
    chi_sName nvarchar(40) NOT NULL COLLATE NOCASE,
    chi_sNickName nvarchar(20) NOT NULL COLLATE NOCASE,
    chi_sAddress nvarchar(255),
    chi_dBirthDate datetime NOT NULL,
    chi_iSex tinyint NOT NULL,
    chi_iBirthRank tinyint,
    chi_sFather nvarchar(20),
    chi_sMother nvarchar(20),
    chi_sImageName nvarchar(50),
    chi_sFirstFoods nvarchar(100),
    chi_sEndBreastfeeding nvarchar(100),
    chi_sRemark nvarchar(255)
);

-- Deleting a child deletes all of its data.
CREATE TABLE Visitcard (
    vc_uId uniqueidentifier NOT NULL PRIMARY KEY,
    chi_uId uniqueidentifier NOT NULL REFERENCES Children (chi_uId) ON DELETE CASCADE,
    vc_dMeasureDate datetime NOT NULL,
    vc_nWeight float,
    vc_nHeight float,
    vc_nHC float,
    vc_nAC float,
    vc_nTSF float,
    vc_nSSF float,
    vc_iStanding tinyint NOT NULL,
    vc_iOedema tinyint NOT NULL,
    vc_sRemark nvarchar(255)
);

CREATE TABLE GrossMotorMilestones (
    mm_uId uniqueidentifier NOT NULL PRIMARY KEY,
    chi_uId uniqueidentifier NOT NULL REFERENCES Children (chi_uId) ON DELETE CASCADE,
    mm_iSitwsAssessed tinyint NOT NULL,
    mm_iSitwsObserved tinyint NOT NULL,
    mm_dSitwsObserved datetime,
    mm_iCrawlhkAssessed tinyint NOT NULL,
    mm_iCrawlhkObserved tinyint NOT NULL,
    mm_dCrawlhkObserved datetime,
    mm_iStandwaAssessed tinyint NOT NULL,
    mm_iStandwaObserved tinyint NOT NULL,
    mm_dStandwaObserved datetime,
    mm_iWalkwaAssessed tinyint NOT NULL,
    mm_iWalkwaObserved tinyint NOT NULL,
    mm_dWalkwaObserved datetime,
    mm_iStandAssessed tinyint NOT NULL,
    mm_iStandObserved tinyint NOT NULL,
    mm_dStandObserved datetime,
    mm_iWalkAssessed tinyint NOT NULL,
    mm_iWalkObserved tinyint NOT NULL,
    mm_dWalkObserved datetime
);

-- The vaccination schedule, shared by all children: PI_iPlanned 1 in-plan, 2 out-of-plan.
CREATE TABLE PlannedImmunity (
    PI_uId uniqueidentifier NOT NULL PRIMARY KEY,
    PI_sPlanAge nvarchar(50),
    PI_iIndex int NOT NULL,
    PI_sName nvarchar(50) NOT NULL,
    PI_sTimes nvarchar(20),
    PI_sDiseases nvarchar(512) NOT NULL,
    PI_sPrompt nvarchar(512),
    PI_iPlanned tinyint NOT NULL,
    PI_iDefault tinyint NOT NULL
);

-- Its columns may be NULL: UpdateImmunityRelation adds a new row before filling them in.
CREATE TABLE Relation_PI_CHI (
    RPC_uId uniqueidentifier NOT NULL PRIMARY KEY,
    PI_uId uniqueidentifier REFERENCES PlannedImmunity (PI_uId) ON DELETE CASCADE,
    chi_uId uniqueidentifier REFERENCES Children (chi_uId) ON DELETE CASCADE,
    RPC_iDone tinyint,
    RPC_dDoneDate datetime,
    RPC_sRemark nvarchar(255)
);

CREATE TABLE PopulationGroup (
    popg_iId int NOT NULL PRIMARY KEY,
    popg_iParentId int NOT NULL,
    popg_sName nvarchar(50) NOT NULL
);

-- Main categories have a 2-digit id and parent 0; sub categories a 4-digit id under their main.
CREATE TABLE FoodCategory (
    FoodCategory_iId int NOT NULL PRIMARY KEY,
    FoodCategory_iParentId int NOT NULL,
    FoodCategory_sName nvarchar(50) NOT NULL
);

-- Nutrients per 100 g of the edible part; food_iSystem 1 shipped, 0 entered by the user.
CREATE TABLE FoodNutrition (
    food_uId uniqueidentifier NOT NULL PRIMARY KEY,
    FoodCategory_iId int NOT NULL,
    food_iIndex int NOT NULL,
    food_iSystem tinyint NOT NULL,
    food_sName nvarchar(50) NOT NULL,
    food_sCode nvarchar(10),
    food_nPart float,
    Water float,
    Energy float,
    Energy_KJ float,
    Protein float,
    Fat float,
    Carbohydra float,
    Fiber float,
    Cholesterol float,
    Ash float,
    Vita float,
    Carotene float,
    Thiamin float,
    Riboflavin float,
    Niacin float,
    Vitc float,
    Vite float,
    Ca float,
    P float,
    K float,
    Na float,
    Mg float,
    Fe float,
    Zn float,
    Se float,
    Cu float,
    Mn float,
    food_dLastModifyDate datetime,
    food_sRemark nvarchar(255)
);

CREATE TABLE FoodArrangement (
    foodagt_uId uniqueidentifier NOT NULL PRIMARY KEY,
    chi_uId uniqueidentifier NOT NULL REFERENCES Children (chi_uId) ON DELETE CASCADE,
    popg_iId int NOT NULL,
    foodagt_iAge int NOT NULL,
    foodagt_dInputDate datetime NOT NULL,
    foodagt_nHeight float,
    foodagt_nWeight float,
    foodagt_iPal tinyint,
    foodagt_iDays tinyint NOT NULL,
    foodagt_sRemark nvarchar(255),
    foodagt_dCreateDate datetime NOT NULL
);

CREATE TABLE FoodList (
    foodlst_uId uniqueidentifier NOT NULL PRIMARY KEY,
    foodagt_uId uniqueidentifier NOT NULL REFERENCES FoodArrangement (foodagt_uId) ON DELETE CASCADE,
    food_uId uniqueidentifier NOT NULL REFERENCES FoodNutrition (food_uId) ON DELETE CASCADE,
    chi_uId uniqueidentifier NOT NULL,
    foodlst_nPart float,
    foodlst_nGram float
);

-- Reference intakes. Group 1 children, 2 pregnant, 3 lactating; sex 1 male, 2 female; age in
-- years at the lower bound of its age group; pal 1..3; pregnancy 1..3 (early, mid, late).
CREATE TABLE EnergyRNI (
    energy_iGroup tinyint NOT NULL,
    energy_iAge float NOT NULL,
    energy_iSex tinyint NOT NULL,
    energy_iPal tinyint,
    energy_iPregnancy tinyint,
    energy float,
    energy_mj float,
    protein float,
    protein_nInfantUpper float,
    protein_sLimit nvarchar(50),
    fat_sLimit nvarchar(50),
    carbohydra_sLimit nvarchar(50)
);

CREATE TABLE ElementsRNI (
    erni_iGroup tinyint NOT NULL,
    erni_iAge float NOT NULL,
    erni_iSex tinyint NOT NULL,
    erni_iPregnancy tinyint,
    Ca float, P float, K float, Na float, Mg float, Fe float, Zn float, Se float, Cu float, Mn float
);

CREATE TABLE VitaminsRNI (
    vrni_iGroup tinyint NOT NULL,
    vrni_iAge float NOT NULL,
    vrni_iSex tinyint NOT NULL,
    vrni_iPregnancy tinyint,
    va float, ve float, vb1 float, vb2 float, vc float, niacin float
);

CREATE TABLE MicronutrientsUL (
    mul_iGroup tinyint NOT NULL,
    mul_iAge float NOT NULL,
    mul_iSex tinyint NOT NULL,
    Ca float, P float, Mg float, Fe float, Zn float, Se float, Cu float, Mn float,
    Va float, vb1 float, Vc float, Niacin float
);

-- WHO Child Growth Standards, daily LMS tables: by age in days, or by length/height in cm.
CREATE TABLE WHO_LMS_0_5_Weight (Day smallint NOT NULL, Sex tinyint NOT NULL, L float, M float, S float, PRIMARY KEY (Day, Sex));
CREATE TABLE WHO_LMS_0_5_Height (Day smallint NOT NULL, Sex tinyint NOT NULL, L float, M float, S float, PRIMARY KEY (Day, Sex));
CREATE TABLE WHO_LMS_0_5_BMI (Day smallint NOT NULL, Sex tinyint NOT NULL, L float, M float, S float, PRIMARY KEY (Day, Sex));
CREATE TABLE WHO_LMS_0_5_HC (Day smallint NOT NULL, Sex tinyint NOT NULL, L float, M float, S float, PRIMARY KEY (Day, Sex));
CREATE TABLE WHO_LMS_0_5_AC (Day smallint NOT NULL, Sex tinyint NOT NULL, L float, M float, S float, PRIMARY KEY (Day, Sex));
CREATE TABLE WHO_LMS_0_5_TSF (Day smallint NOT NULL, Sex tinyint NOT NULL, L float, M float, S float, PRIMARY KEY (Day, Sex));
CREATE TABLE WHO_LMS_0_5_SSF (Day smallint NOT NULL, Sex tinyint NOT NULL, L float, M float, S float, PRIMARY KEY (Day, Sex));
CREATE TABLE WHO_LMS_0_5_Wfl (Length float NOT NULL, Sex tinyint NOT NULL, L float, M float, S float, PRIMARY KEY (Length, Sex));
CREATE TABLE WHO_LMS_0_5_Wfh (Height float NOT NULL, Sex tinyint NOT NULL, L float, M float, S float, PRIMARY KEY (Height, Sex));
