-- IS objects: the base record of every object (Bases.ISObjectAttributes, ISObjectModule).
CREATE TABLE IS_object (
	IDISObject serial PRIMARY KEY,
	IDISObjectType int,
	CreatedOn timestamp,
	ChangedOn timestamp,
	ChangedBy int,
	IDCommHolder int,
	IDDocumentHolder int,
	IDLogHolder bigint,
	IDStateHolder bigint,
	TextID text,
	IDNest int,
	IDAccount int,
	IsDeleted boolean NOT NULL DEFAULT false,
	BuiltIn boolean NOT NULL DEFAULT false,
	ExternalID text,
	VersionID int NOT NULL DEFAULT 1,
	ServerVersionID int,
	ServerPrimaryKey int,
	ServerUpdating timestamp,
	ChangedByNest int,
	ExchangeDisabled boolean NOT NULL DEFAULT false,
	IsDraft boolean NOT NULL DEFAULT false,
	IDRefObject int,
	HasUserModifications boolean NOT NULL DEFAULT false,
	IsAutocreated boolean NOT NULL DEFAULT false,
	ProtectionLevel int,
	ProtectionOptions text
);

CREATE FUNCTION sp_create_ISObject(IDISObjectType int, CreatedOn timestamp, ChangedOn timestamp, ChangedBy int,
	IDCommHolder int, IDDocumentHolder int, IDLogHolder bigint, IDStateHolder bigint DEFAULT NULL, TextID text DEFAULT NULL,
	IDNest int DEFAULT NULL, IDAccount int DEFAULT NULL, IsDeleted boolean DEFAULT false, BuiltIn boolean DEFAULT false,
	ExternalID text DEFAULT NULL, VersionID int DEFAULT 1, IsDraft boolean DEFAULT false, ProtectionLevel int DEFAULT NULL,
	ProtectionOptions text DEFAULT NULL) RETURNS int AS $$
DECLARE newID int;
BEGIN
	IF EXISTS (SELECT 1 FROM IS_object o WHERE o.ExternalID = sp_create_ISObject.ExternalID AND o.IDNest IS NOT DISTINCT FROM sp_create_ISObject.IDNest) THEN
		RAISE EXCEPTION 'DUPLICATEDSTREXTERNALID';
	END IF;
	INSERT INTO IS_object (IDISObjectType, CreatedOn, ChangedOn, ChangedBy, IDCommHolder, IDDocumentHolder, IDLogHolder,
		IDStateHolder, TextID, IDNest, IDAccount, IsDeleted, BuiltIn, ExternalID, VersionID, IsDraft, ProtectionLevel, ProtectionOptions)
	VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, coalesce($12, false), coalesce($13, false), $14, coalesce($15, 1),
		coalesce($16, false), $17, $18)
	RETURNING IS_object.IDISObject INTO newID;
	RETURN newID;
END $$ LANGUAGE plpgsql;

CREATE FUNCTION sp_read_ISObject(intIDISObject int) RETURNS SETOF IS_object AS $$
	SELECT * FROM IS_object WHERE IDISObject = intIDISObject;
$$ LANGUAGE sql;

CREATE FUNCTION sp_read_ISObjectByExternalID(ExternalID text, NestID int) RETURNS SETOF IS_object AS $$
	SELECT * FROM IS_object o WHERE o.ExternalID = $1 AND o.IDNest IS NOT DISTINCT FROM $2;
$$ LANGUAGE sql;

-- Updates an IS object whose version the caller holds; returns the new version.
CREATE FUNCTION sp_update_ISObject(IDISObject int, TextID text DEFAULT NULL, IDNest int DEFAULT NULL, IsDeleted boolean DEFAULT false,
	ExternalID text DEFAULT NULL, VersionID int DEFAULT NULL, ChangedOn timestamp DEFAULT NULL, ChangedBy int DEFAULT NULL,
	IsDraft boolean DEFAULT false) RETURNS int AS $$
DECLARE newVersion int;
BEGIN
	UPDATE IS_object o SET TextID = $2, IDNest = $3, IsDeleted = coalesce($4, false), ExternalID = $5, ChangedOn = $7, ChangedBy = $8,
		IsDraft = coalesce($9, false), VersionID = o.VersionID + 1
	WHERE o.IDISObject = $1 AND ($6 IS NULL OR o.VersionID = $6)
	RETURNING o.VersionID INTO newVersion;
	IF newVersion IS NULL THEN
		RAISE EXCEPTION 'OLDVERSION';
	END IF;
	RETURN newVersion;
END $$ LANGUAGE plpgsql;

CREATE FUNCTION sp_delete_ISObject(intIDISObject int, bitforceDelete boolean) RETURNS void AS $$
	DELETE FROM IS_object WHERE IDISObject = intIDISObject;
$$ LANGUAGE sql;

CREATE FUNCTION sp_check_VersionID(intIDISObject int, intVersionID int) RETURNS void AS $$
BEGIN
	IF NOT EXISTS (SELECT 1 FROM IS_object WHERE IDISObject = intIDISObject AND VersionID = intVersionID) THEN
		RAISE EXCEPTION 'OLDVERSION';
	END IF;
END $$ LANGUAGE plpgsql;

CREATE FUNCTION sp_get_VersionID(intIDISObject int) RETURNS SETOF int AS $$
	SELECT VersionID FROM IS_object WHERE IDISObject = intIDISObject;
$$ LANGUAGE sql;
