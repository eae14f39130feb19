-- Database layer (issue 3): auto-ID counters and sp_GetAutoID, which KAutoIDTools.UsGetAutoID calls
-- (iAutoIDType = key, sAutoIDValue = prefix + next counter; the counter is stored).
CREATE TABLE IF NOT EXISTS dbt_autoid (
    iID        serial       PRIMARY KEY,
    sAutoID    varchar(50)  NOT NULL UNIQUE,
    sAID       varchar(50)  NOT NULL DEFAULT '',
    iMaxLength int          NOT NULL DEFAULT 0,
    iNowNO     bigint       NOT NULL DEFAULT 0
);

-- An unknown key gets a 32-character GUID, as KAutoIDTools gives on SQLite.
CREATE OR REPLACE PROCEDURE sp_GetAutoID(iAutoIDType IN varchar(50), sAutoIDValue INOUT varchar(500))
LANGUAGE plpgsql
AS $$
BEGIN
    UPDATE dbt_autoid SET iNowNO = iNowNO + 1 WHERE sAutoID = iAutoIDType
        RETURNING sAID || iNowNO::text INTO sAutoIDValue;
    IF NOT FOUND THEN
        sAutoIDValue := upper(replace(gen_random_uuid()::text, '-', ''));
    END IF;
END;
$$;
