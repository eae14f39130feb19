-- Database layer (issue 3): auto-ID counters and sp_GetAutoID, which KAutoIDTools.UsGetAutoID calls
-- (iAutoIDType = key, sAutoIDValue = prefix + next counter; the counter is stored).
CREATE TABLE IF NOT EXISTS dbt_autoid (
    iID        int          NOT NULL AUTO_INCREMENT PRIMARY KEY,
    sAutoID    varchar(50)  NOT NULL UNIQUE,
    sAID       varchar(50)  NOT NULL DEFAULT '',
    iMaxLength int          NOT NULL DEFAULT 0,
    iNowNO     bigint       NOT NULL DEFAULT 0
);

DROP PROCEDURE IF EXISTS sp_GetAutoID;

-- LAST_INSERT_ID(expr) keeps the new counter for this connection, so the increment and the read are one step.
-- An unknown key gets a 32-character GUID, as KAutoIDTools gives on SQLite.
CREATE PROCEDURE sp_GetAutoID(IN iAutoIDType varchar(50), INOUT sAutoIDValue varchar(500))
BEGIN
    UPDATE dbt_autoid SET iNowNO = LAST_INSERT_ID(iNowNO + 1) WHERE sAutoID = iAutoIDType;
    IF ROW_COUNT() > 0 THEN
        SELECT CONCAT(sAID, LAST_INSERT_ID()) INTO sAutoIDValue FROM dbt_autoid WHERE sAutoID = iAutoIDType;
    ELSE
        SET sAutoIDValue = UPPER(REPLACE(UUID(), '-', ''));
    END IF;
END;
