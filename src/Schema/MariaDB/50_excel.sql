-- Excel import/export (issue 7). K_Dict: dictionary values by dictionary type. UsExcelCore.UsExcelData
-- fills an export's dropdown lists from it (K_Value where K_DictType_OID = the type; cast(oid as int)
-- for W_N_DICT_MAX); an import's DictionarySQL may read it to translate cells (UsImport_FieldTranslate).
-- oid holds a whole number as text.
CREATE TABLE IF NOT EXISTS K_Dict (
    oid            varchar(50)  PRIMARY KEY,
    K_DictType_OID varchar(50)  NOT NULL,
    K_Value        varchar(200) NOT NULL
);
