-- SSO login buttons (issue 11): providers read by KIOPSSoConfigTools (iSEnable 1 = shown by KIOPSSoLoginTools).
CREATE TABLE IF NOT EXISTS TB_SysSSO_config (
    iID       serial        PRIMARY KEY,
    SCKey     varchar(50)   NOT NULL,
    SCName    varchar(100)  NOT NULL DEFAULT '',
    SCShort   varchar(50)   NOT NULL DEFAULT '',
    URL_login varchar(500)  NOT NULL DEFAULT '',
    USIcon    varchar(2000) NOT NULL DEFAULT '',
    iSEnable  int           NOT NULL DEFAULT 0
);
