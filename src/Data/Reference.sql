-- Reference rows of Data\GrowthCurve.sdf. Figures are published ones; NULL where not known.

-- The database version that startup requires: 2.0.0.0.
INSERT INTO GCSYS VALUES (1000, 2, 0, 0, 0);

-- The national immunization schedule (in-plan, PI_iPlanned 1) and common vaccines outside it
-- (out-of-plan, 2). Fixed ids: export and import match schedule rows by PI_uId.
INSERT INTO PlannedImmunity (PI_uId, PI_sPlanAge, PI_iIndex, PI_sName, PI_sTimes, PI_sDiseases, PI_sPrompt, PI_iPlanned, PI_iDefault) VALUES
    ('1e5cd55e-915d-466f-94fa-6ba0e9bcb014', '出生', 1, '乙肝疫苗', '第1剂', '乙型病毒性肝炎', NULL, 1, 1),
    ('c8353065-9c39-4c18-af48-ab3cb6976bb9', '出生', 2, '卡介苗', '第1剂', '结核病', NULL, 1, 1),
    ('9eee5bf9-4098-404e-87c0-159b071d88e7', '1月龄', 3, '乙肝疫苗', '第2剂', '乙型病毒性肝炎', NULL, 1, 1),
    ('661cc404-29bd-4c55-a795-5f2af9788269', '2月龄', 4, '脊灰疫苗', '第1剂', '脊髓灰质炎', NULL, 1, 1),
    ('11c193a8-b735-4bbd-8ca4-83a85eacf03e', '3月龄', 5, '脊灰疫苗', '第2剂', '脊髓灰质炎', NULL, 1, 1),
    ('c8a4f09e-333c-46ae-9a7d-19afa1412821', '3月龄', 6, '百白破疫苗', '第1剂', '百日咳、白喉、破伤风', NULL, 1, 1),
    ('fe4cc054-6666-4e33-aa3b-9b422b2a7d30', '4月龄', 7, '脊灰疫苗', '第3剂', '脊髓灰质炎', NULL, 1, 1),
    ('3b12e2b8-a4cf-4b4b-8a1d-9cdfef600c41', '4月龄', 8, '百白破疫苗', '第2剂', '百日咳、白喉、破伤风', NULL, 1, 1),
    ('4dbc8dba-a9f9-4436-aaab-91712f420766', '5月龄', 9, '百白破疫苗', '第3剂', '百日咳、白喉、破伤风', NULL, 1, 1),
    ('188d01da-75be-48a2-85b8-c14e957e72d8', '6月龄', 10, '乙肝疫苗', '第3剂', '乙型病毒性肝炎', NULL, 1, 1),
    ('83d1cf45-cede-4b83-9159-7c1dbb5889ec', '6-18月龄', 11, 'A群流脑疫苗', '第1、2剂', '流行性脑脊髓膜炎', NULL, 1, 1),
    ('d2a49bd2-264b-4e33-bf2a-55eb7b3acc45', '8月龄', 12, '麻风疫苗', '第1剂', '麻疹、风疹', NULL, 1, 1),
    ('d9cee61b-6a7a-4bb0-b0c3-f5019c834f29', '8月龄', 13, '乙脑减毒活疫苗', '第1剂', '流行性乙型脑炎', NULL, 1, 1),
    ('0bdd7a32-ebf5-441f-83d0-8a40a879985f', '18-24月龄', 14, '百白破疫苗', '第4剂', '百日咳、白喉、破伤风', NULL, 1, 1),
    ('1a94e27c-6fea-4414-b93b-614c9691ad0a', '18-24月龄', 15, '麻腮风疫苗', '第1剂', '麻疹、流行性腮腺炎、风疹', NULL, 1, 1),
    ('1072cb22-8dee-4ef1-99cc-e85c6be612fb', '18月龄', 16, '甲肝减毒活疫苗', '第1剂', '甲型病毒性肝炎', NULL, 1, 1),
    ('ee36b77e-0b3e-498a-90c2-ddbd70ccc83f', '2周岁', 17, '乙脑减毒活疫苗', '第2剂', '流行性乙型脑炎', NULL, 1, 1),
    ('1efb673d-4a35-4c14-a3c6-050a1db2cc98', '3周岁', 18, 'A+C流脑疫苗', '第1剂', '流行性脑脊髓膜炎', NULL, 1, 1),
    ('e2b429e9-bde3-4af5-b166-c8f726e3b067', '4周岁', 19, '脊灰疫苗', '第4剂', '脊髓灰质炎', NULL, 1, 1),
    ('3c09acfc-7018-4a7d-8fd9-13c314babe60', '6周岁', 20, 'A+C流脑疫苗', '第2剂', '流行性脑脊髓膜炎', NULL, 1, 1),
    ('0f3dd52b-1fa5-4163-879d-63ab72843a7c', '6周岁', 21, '白破疫苗', '第1剂', '白喉、破伤风', NULL, 1, 1),
    ('358812b4-1210-474c-af3a-50ccbbdd3433', '2月龄起', 1, 'b型流感嗜血杆菌结合疫苗', NULL, 'b型流感嗜血杆菌感染', NULL, 2, 1),
    ('124812b6-bf6f-4b42-afa9-e325a15e0f46', '12月龄起', 2, '水痘疫苗', NULL, '水痘', NULL, 2, 1),
    ('3eceb2e8-b91e-4f4c-99d6-376feccb464e', '2月龄起', 3, '肺炎球菌疫苗', NULL, '肺炎球菌感染', NULL, 2, 1),
    ('eea5af27-8730-4422-975b-35470ded4b1b', '2月龄起', 4, '轮状病毒疫苗', NULL, '轮状病毒腹泻', NULL, 2, 1),
    ('67b14588-1fa0-45b2-b85c-5f7b275ef124', '6月龄起', 5, '流感疫苗', NULL, '流行性感冒', NULL, 2, 1);

-- Population groups of the meal plans: children under 10, mothers under 20.
INSERT INTO PopulationGroup (popg_iId, popg_iParentId, popg_sName) VALUES
    (1010, 10, '婴儿(0-6月)'),
    (1020, 10, '婴儿(7-12月)'),
    (1030, 10, '幼儿(1-2岁)'),
    (1040, 10, '学龄前儿童(3-6岁)'),
    (2010, 20, '孕早期'),
    (2020, 20, '孕中期'),
    (2030, 20, '孕晚期'),
    (2040, 20, '哺乳期');

-- Food categories: the main ones (FoodCategory), and the sub categories that the food pyramid
-- counts (FoodHelper) and that the foods below belong to.
INSERT INTO FoodCategory (FoodCategory_iId, FoodCategory_iParentId, FoodCategory_sName) VALUES
    (10, 0, '乳类及制品'),
    (15, 0, '大豆类及制品'),
    (20, 0, '谷类及制品'),
    (25, 0, '蔬菜类及制品'),
    (30, 0, '水果类及制品'),
    (40, 0, '坚果种子类'),
    (45, 0, '畜禽肉类及蛋类'),
    (50, 0, '水产品类及制品'),
    (55, 0, '其他'),
    (1010, 10, '鲜奶'),
    (1510, 15, '干豆'),
    (2010, 20, '小麦'),
    (2015, 20, '稻米'),
    (2510, 25, '绿叶菜'),
    (3010, 30, '温带水果'),
    (4015, 40, '花生'),
    (4510, 45, '鸡蛋'),
    (4525, 45, '牛肉'),
    (4530, 45, '羊肉'),
    (4535, 45, '鸡肉'),
    (4540, 45, '鸭肉'),
    (4545, 45, '鹅肉'),
    (4550, 45, '猪瘦肉'),
    (5010, 50, '鱼类'),
    (5520, 55, '油脂');

-- Foods, per 100 g of the edible part (China Food Composition): one in each sub category above,
-- among them the eleven reference foods that the food pyramid finds by food_sCode.
INSERT INTO FoodNutrition (food_uId, FoodCategory_iId, food_iIndex, food_iSystem, food_sName, food_sCode, food_nPart, Energy, Energy_KJ, Protein, Fat, Carbohydra) VALUES
    ('0cdec7b1-a5f8-438d-94bd-d403a407b985', 1010, 1, 1, '牛乳', '101101', 100, 54, 226, 3.0, 3.2, 3.4),
    ('c4a9ce5d-f1a5-4644-9caf-357eadbf2480', 1510, 1, 1, '黄豆', '031101', 100, 359, 1502, 35.0, 16.0, 34.2),
    ('e09e1607-535a-4ab0-b0a9-cc2a770fd50a', 2010, 1, 1, '小麦粉(特一粉)', '011201', 100, 350, 1464, 10.3, 1.1, 75.2),
    ('e8782f54-b0c3-407b-b876-d6d84881b2a7', 2015, 1, 1, '粳米(标一)', '012001', 100, 343, 1435, 7.7, 0.6, 76.8),
    ('a8798f60-93d5-40a4-8234-fffb141d6943', 2510, 1, 1, '菠菜', NULL, 89, 24, 100, 2.6, 0.3, 4.5),
    ('11e9a44e-d547-476d-bf07-c17104b8824d', 3010, 1, 1, '苹果', NULL, 76, 52, 218, 0.2, 0.2, 13.5),
    ('7bd3bdb0-7fc3-4678-b661-9236d5fa3f57', 4015, 1, 1, '花生仁(生)', NULL, 100, 574, 2402, 24.8, 44.3, 21.7),
    ('321c358b-8b97-45f2-ac15-7d4d251337a4', 4510, 1, 1, '鸡蛋', NULL, 88, 144, 602, 13.3, 8.8, 2.8),
    ('910348ea-4e2e-4b3e-b1a9-b2f39205675f', 4525, 1, 1, '牛肉(腿肉)', '082108', NULL, NULL, NULL, NULL, NULL, NULL),
    ('0e469e7f-f866-4be2-98a2-0dd5576d1ec8', 4530, 1, 1, '羊肉(后腿肉)', '083101', NULL, NULL, NULL, NULL, NULL, NULL),
    ('bc55cff7-de29-43a7-8c68-9a6027b9a2ff', 4535, 1, 1, '鸡', '091101', 66, 167, 699, 19.3, 9.4, 1.3),
    ('0adb23d9-be5d-4a31-b41e-7451f12bf140', 4540, 1, 1, '鸭', '092101', 68, 240, 1004, 15.5, 19.7, 0.2),
    ('c3cb0d01-60d5-425f-9992-822740360b7b', 4545, 1, 1, '鹅', '093101', 63, 251, 1050, 17.9, 19.9, 0.0),
    ('10f41589-9d19-47c3-bdb1-73928fdd970d', 4550, 1, 1, '猪肉(瘦)', '081110', 100, 143, 598, 20.3, 6.2, 1.5),
    ('fa48b9c2-8104-481e-8046-c2dc40e24855', 5010, 1, 1, '草鱼', NULL, 58, 113, 473, 16.6, 5.2, 0.0),
    ('74050f54-9ab3-4421-9c33-5f28ff5c35a0', 5520, 1, 1, '菜籽油', '192004', 100, 899, 3761, 0.0, 99.9, 0.0);

-- Chinese Dietary Reference Intakes (2000). Children: energy and protein of the age groups 0 and
-- 0.5 are per kg of body weight; the other rows per day. Mothers: women of 18 years and over,
-- by physical activity level, plus the pregnancy or lactation increment.
INSERT INTO EnergyRNI (energy_iGroup, energy_iAge, energy_iSex, energy_iPal, energy_iPregnancy, energy, energy_mj, protein, protein_nInfantUpper, protein_sLimit, fat_sLimit, carbohydra_sLimit) VALUES
    (1, 0, 1, NULL, NULL, 95, 0.40, 1.5, 3.0, NULL, '45%~50%', NULL),
    (1, 0, 2, NULL, NULL, 95, 0.40, 1.5, 3.0, NULL, '45%~50%', NULL),
    (1, 0.5, 1, NULL, NULL, 95, 0.40, 1.5, 3.0, NULL, '35%~40%', NULL),
    (1, 0.5, 2, NULL, NULL, 95, 0.40, 1.5, 3.0, NULL, '35%~40%', NULL),
    (1, 1, 1, NULL, NULL, 1100, 4.60, 35, NULL, NULL, '35%~40%', NULL),
    (1, 1, 2, NULL, NULL, 1050, 4.40, 35, NULL, NULL, '35%~40%', NULL),
    (1, 2, 1, NULL, NULL, 1200, 5.02, 40, NULL, NULL, '30%~35%', NULL),
    (1, 2, 2, NULL, NULL, 1150, 4.81, 40, NULL, NULL, '30%~35%', NULL),
    (1, 3, 1, NULL, NULL, 1350, 5.64, 45, NULL, NULL, '30%~35%', NULL),
    (1, 3, 2, NULL, NULL, 1300, 5.43, 45, NULL, NULL, '30%~35%', NULL),
    (1, 4, 1, NULL, NULL, 1450, 6.06, 50, NULL, NULL, '30%~35%', NULL),
    (1, 4, 2, NULL, NULL, 1400, 5.83, 50, NULL, NULL, '30%~35%', NULL),
    (1, 5, 1, NULL, NULL, 1600, 6.70, 55, NULL, NULL, '30%~35%', NULL),
    (1, 5, 2, NULL, NULL, 1500, 6.27, 55, NULL, NULL, '30%~35%', NULL),
    (1, 6, 1, NULL, NULL, 1700, 7.10, 55, NULL, NULL, '30%~35%', NULL),
    (1, 6, 2, NULL, NULL, 1600, 6.67, 55, NULL, NULL, '30%~35%', NULL),
    (2, 18, 2, 1, 1, 2100, 8.80, 70, NULL, '10%~15%', '20%~30%', '55%~65%'),
    (2, 18, 2, 1, 2, 2300, 9.64, 80, NULL, '10%~15%', '20%~30%', '55%~65%'),
    (2, 18, 2, 1, 3, 2300, 9.64, 85, NULL, '10%~15%', '20%~30%', '55%~65%'),
    (2, 18, 2, 2, 1, 2300, 9.62, 75, NULL, '10%~15%', '20%~30%', '55%~65%'),
    (2, 18, 2, 2, 2, 2500, 10.46, 85, NULL, '10%~15%', '20%~30%', '55%~65%'),
    (2, 18, 2, 2, 3, 2500, 10.46, 90, NULL, '10%~15%', '20%~30%', '55%~65%'),
    (2, 18, 2, 3, 1, 2700, 11.30, 85, NULL, '10%~15%', '20%~30%', '55%~65%'),
    (2, 18, 2, 3, 2, 2900, 12.14, 95, NULL, '10%~15%', '20%~30%', '55%~65%'),
    (2, 18, 2, 3, 3, 2900, 12.14, 100, NULL, '10%~15%', '20%~30%', '55%~65%'),
    (3, 18, 2, 1, NULL, 2600, 10.89, 85, NULL, '10%~15%', '20%~30%', '55%~65%'),
    (3, 18, 2, 2, NULL, 2800, 11.71, 90, NULL, '10%~15%', '20%~30%', '55%~65%'),
    (3, 18, 2, 3, NULL, 3200, 13.39, 100, NULL, '10%~15%', '20%~30%', '55%~65%');

INSERT INTO ElementsRNI (erni_iGroup, erni_iAge, erni_iSex, erni_iPregnancy, Ca, P, K, Na, Mg, Fe, Zn, Se, Cu, Mn) VALUES
    (1, 0, 1, NULL, 300, 150, 500, 200, 30, 0.3, 1.5, 15, 0.4, NULL),
    (1, 0, 2, NULL, 300, 150, 500, 200, 30, 0.3, 1.5, 15, 0.4, NULL),
    (1, 0.5, 1, NULL, 400, 300, 700, 500, 70, 10, 8.0, 20, 0.6, NULL),
    (1, 0.5, 2, NULL, 400, 300, 700, 500, 70, 10, 8.0, 20, 0.6, NULL),
    (1, 1, 1, NULL, 600, 450, 1000, 650, 100, 12, 9.0, 20, 0.8, NULL),
    (1, 1, 2, NULL, 600, 450, 1000, 650, 100, 12, 9.0, 20, 0.8, NULL),
    (1, 4, 1, NULL, 800, 500, 1500, 900, 150, 12, 12.0, 25, 1.0, NULL),
    (1, 4, 2, NULL, 800, 500, 1500, 900, 150, 12, 12.0, 25, 1.0, NULL),
    (2, 18, 2, 1, 800, 700, 2500, 2200, 400, 15, 11.5, 50, NULL, NULL),
    (2, 18, 2, 2, 1000, 700, 2500, 2200, 400, 25, 16.5, 50, NULL, NULL),
    (2, 18, 2, 3, 1200, 700, 2500, 2200, 400, 35, 16.5, 50, NULL, NULL),
    (3, 18, 2, NULL, 1200, 700, 2500, 2200, 400, 25, 21.5, 65, NULL, NULL);

INSERT INTO VitaminsRNI (vrni_iGroup, vrni_iAge, vrni_iSex, vrni_iPregnancy, va, ve, vb1, vb2, vc, niacin) VALUES
    (1, 0, 1, NULL, 400, 3, 0.2, 0.4, 40, 2),
    (1, 0, 2, NULL, 400, 3, 0.2, 0.4, 40, 2),
    (1, 0.5, 1, NULL, 400, 3, 0.3, 0.5, 50, 3),
    (1, 0.5, 2, NULL, 400, 3, 0.3, 0.5, 50, 3),
    (1, 1, 1, NULL, 500, 4, 0.6, 0.6, 60, 6),
    (1, 1, 2, NULL, 500, 4, 0.6, 0.6, 60, 6),
    (1, 4, 1, NULL, 600, 5, 0.7, 0.7, 70, 7),
    (1, 4, 2, NULL, 600, 5, 0.7, 0.7, 70, 7),
    (2, 18, 2, 1, 800, 14, 1.5, 1.7, 100, 15),
    (2, 18, 2, 2, 900, 14, 1.5, 1.7, 130, 15),
    (2, 18, 2, 3, 900, 14, 1.5, 1.7, 130, 15),
    (3, 18, 2, NULL, 1200, 14, 1.8, 1.7, 130, 18);

INSERT INTO MicronutrientsUL (mul_iGroup, mul_iAge, mul_iSex, Ca, P, Mg, Fe, Zn, Se, Cu, Mn, Va, vb1, Vc, Niacin) VALUES
    (1, 0, 1, NULL, NULL, NULL, 10, NULL, 55, NULL, NULL, NULL, NULL, 400, NULL),
    (1, 0, 2, NULL, NULL, NULL, 10, NULL, 55, NULL, NULL, NULL, NULL, 400, NULL),
    (1, 0.5, 1, NULL, NULL, NULL, 30, NULL, 80, NULL, NULL, NULL, NULL, 500, NULL),
    (1, 0.5, 2, NULL, NULL, NULL, 30, NULL, 80, NULL, NULL, NULL, NULL, 500, NULL),
    (1, 1, 1, 2000, NULL, NULL, 30, NULL, 120, NULL, NULL, NULL, NULL, 600, NULL),
    (1, 1, 2, 2000, NULL, NULL, 30, NULL, 120, NULL, NULL, NULL, NULL, 600, NULL),
    (1, 4, 1, 2000, NULL, NULL, 30, NULL, 180, NULL, NULL, NULL, NULL, 700, NULL),
    (1, 4, 2, 2000, NULL, NULL, 30, NULL, 180, NULL, NULL, NULL, NULL, 700, NULL),
    (2, 18, 2, 2000, NULL, NULL, 60, 35, 400, NULL, NULL, 2400, NULL, 1000, NULL),
    (3, 18, 2, 2000, NULL, NULL, 50, 35, 400, NULL, NULL, NULL, NULL, 1000, NULL);
