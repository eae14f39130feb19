-- Settings (issue 4). TB_SysRunAddConfig: settings stored as text/JSON under sSACID (UsKSysConfigAddTools,
-- KBasicConfigTools); TB_SysConfig: one value per key (UsKSysOneConfigTools); tb_ai_prompt: AI prompts
-- (KAIPromptConfig); K_Province: province list (KRF_Tools.ElmeLin105).
-- The keys are matched without regard to case, as the settings caches lower-case them
-- (ci_key: ICU, case-insensitive, like the default collation of SQL Server and MariaDB).
CREATE COLLATION IF NOT EXISTS ci_key (provider = icu, locale = 'und-u-ks-level2', deterministic = false);
CREATE TABLE IF NOT EXISTS TB_SysRunAddConfig (
    iID       serial       PRIMARY KEY,
    sSACID    varchar(100) COLLATE ci_key NOT NULL UNIQUE,
    sSACGroup varchar(50)  NOT NULL DEFAULT '',
    sSACName  varchar(100) NOT NULL DEFAULT '',
    sSACValue text,
    sSCInfo   varchar(500) NOT NULL DEFAULT '',
    sIsEnable varchar(2)   NOT NULL DEFAULT '1'
);

CREATE TABLE IF NOT EXISTS TB_SysConfig (
    iID     serial       PRIMARY KEY,
    sCKey   varchar(100) COLLATE ci_key NOT NULL UNIQUE,
    sCValue text
);

CREATE TABLE IF NOT EXISTS tb_ai_prompt (
    id            serial       PRIMARY KEY,
    promptid      varchar(100) COLLATE ci_key NOT NULL UNIQUE,
    prompttype    varchar(50)  NOT NULL DEFAULT '',
    promptname    varchar(200) NOT NULL DEFAULT '',
    promptcontent text
);

CREATE TABLE IF NOT EXISTS K_Province (
    oid    varchar(20) PRIMARY KEY,
    K_Name varchar(50) NOT NULL
);

INSERT INTO K_Province (oid, K_Name)
SELECT p.oid, p.K_Name FROM (
    SELECT '110000' AS oid, '北京市' AS K_Name UNION ALL SELECT '120000', '天津市' UNION ALL SELECT '310000', '上海市'
    UNION ALL SELECT '440000', '广东省' UNION ALL SELECT '500000', '重庆市'
) p WHERE NOT EXISTS (SELECT 1 FROM K_Province);

-- Read without a null check by KBasicConfigTools.KIOP_K_Web_Config_Basic_Setting_Config
-- (0 hours = the standard cookie lifetime).
INSERT INTO TB_SysRunAddConfig (sSACID, sSACGroup, sSACName, sSACValue, sSCInfo, sIsEnable)
SELECT 'K_Web_Config_Basic_Setting', '系统', '网站登录设置', '{"page_login_token_hours":0}', '网站登录设置', '1'
WHERE NOT EXISTS (SELECT 1 FROM TB_SysRunAddConfig WHERE sSACID = 'K_Web_Config_Basic_Setting');
