-- Excel import/export (issue 7). K_Dict: dictionary values by dictionary type. UsExcelCore.UsExcelData
-- fills an export's dropdown lists from it (K_Value where K_DictType_OID = the type; cast(oid as int)
-- for W_N_DICT_MAX); an import's DictionarySQL may read it to translate cells (UsImport_FieldTranslate).
-- oid holds a whole number as text.
CREATE TABLE IF NOT EXISTS K_Dict (
    oid            varchar(50)  PRIMARY KEY,
    K_DictType_OID varchar(50)  NOT NULL,
    K_Value        varchar(200) NOT NULL
);

-- The other export dropdowns (W_N_EQUIP, W_N_FLOW, W_N_FLOW_STEP, W_N_FUNC, W_N_ORG, W_N_POSITION) list the oid
-- of these tables; W_N_MENU and W_N_ROLE read K_Menu and K_Role (30_login.sql).
CREATE TABLE IF NOT EXISTS K_Equip (oid int NOT NULL AUTO_INCREMENT PRIMARY KEY);
CREATE TABLE IF NOT EXISTS K_Flow (oid int NOT NULL AUTO_INCREMENT PRIMARY KEY);
CREATE TABLE IF NOT EXISTS K_Flow_Step (oid int NOT NULL AUTO_INCREMENT PRIMARY KEY);
CREATE TABLE IF NOT EXISTS K_Func (oid int NOT NULL AUTO_INCREMENT PRIMARY KEY);
CREATE TABLE IF NOT EXISTS K_Org (oid int NOT NULL AUTO_INCREMENT PRIMARY KEY);
CREATE TABLE IF NOT EXISTS K_Position (oid int NOT NULL AUTO_INCREMENT PRIMARY KEY);
