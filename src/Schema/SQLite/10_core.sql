-- Database layer (issue 3): auto-ID counters read by KAutoIDTools.UsGetAutoID.
-- sAutoID = key, sAID = prefix, iNowNO = last number given, iMaxLength = intended width (not applied by the code).
CREATE TABLE IF NOT EXISTS dbt_autoid (
    iID        INTEGER PRIMARY KEY AUTOINCREMENT,
    sAutoID    varchar(50)  NOT NULL UNIQUE,
    sAID       varchar(50)  NOT NULL DEFAULT '',
    iMaxLength int          NOT NULL DEFAULT 0,
    iNowNO     bigint       NOT NULL DEFAULT 0
);
