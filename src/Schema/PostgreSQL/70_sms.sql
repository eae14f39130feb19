-- SMS (issue 9): codes sent by text message, written by SMSDBTools.UsK_SMS_Insert (entity TB_SysSmsCheck);
-- dCreateDate is the send time that UsK_SMS_IsUsed ages the code by.
CREATE TABLE IF NOT EXISTS TB_SysSmsCheck (
    iID         serial       PRIMARY KEY,
    sUserTel    varchar(20)  NOT NULL DEFAULT '',
    sSmsCode    varchar(20)  NOT NULL DEFAULT '',
    sIsEnable   varchar(2)   NOT NULL DEFAULT '1',
    dCreateDate timestamp    NOT NULL DEFAULT LOCALTIMESTAMP
);
