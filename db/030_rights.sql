-- Rights, rights holders, function classes and sessions (Users.Rights, Users.Logging).
-- An account's rights are those of its rights holder (Account.IDRightsHolder, table of the accounts area).
-- To let session S of account A (rights holder H) pass RightsChecking.CheckRights for function class 0 and
-- right type 0 on IS object O, insert:
--   INSERT INTO SessionTable (IDSession, LoggedIn, Active, IDAccount) VALUES (S, now(), true, A);
--   INSERT INTO Account (IDAccount, IDRightsHolder) VALUES (A, H);
--   INSERT INTO RightsToISObject (IDISObject, IDRightsHolder, ACCESS) VALUES (O, H, 1);
-- (Account.IDAccount is serial: take explicit ids far above it, e.g. 7000000 + n.)
-- Without that RightsToISObject row (or with ACCESS = 0) the right is refused (result 0).
-- Right types: 0 and 1 ACCESS, 2 WRITE, 3 CHANGE, 4 DELETE, 5 EXECUTE (EnumRightType), 6 READ, 7 CHANGE_RIGHTS.
-- Function rights (spCheckRightsToFunction...): a Rights row (IDRightsHolder, IDFunctionClass, IDISObject or NULL
-- for every object, "right"), else the class's FunctionClass.DefaultRight.

CREATE TABLE SessionTable (
	IDSession serial PRIMARY KEY,
	LoggedIn timestamp,
	LoggedOut timestamp,
	Active boolean NOT NULL DEFAULT false,
	IDAccount int
);

CREATE TABLE RightsHolder (
	IDRightsHolder serial PRIMARY KEY,
	HolderType int
);

CREATE TABLE RightsToISObject (
	IDRightsToISObject serial PRIMARY KEY,
	IDISObject int,
	IDRightsHolder int,
	EXECUTE smallint NOT NULL DEFAULT 0,
	ACCESS smallint NOT NULL DEFAULT 0,
	READ smallint NOT NULL DEFAULT 0,
	CHANGE smallint NOT NULL DEFAULT 0,
	CHANGE_RIGHTS smallint NOT NULL DEFAULT 0,
	WRITE smallint NOT NULL DEFAULT 0,
	DELETE smallint NOT NULL DEFAULT 0
);

CREATE TABLE FunctionClass (
	IDFunctionClass serial PRIMARY KEY,
	IDISObject int,
	Description text,
	Removable boolean NOT NULL DEFAULT true,
	Interface boolean NOT NULL DEFAULT true,
	ShortName text,
	DefaultRight boolean NOT NULL DEFAULT false
);

CREATE TABLE Rights (
	IDRight serial PRIMARY KEY,
	IDRightsHolder int,
	IDISObject int,
	IDFunctionClass int,
	"right" boolean NOT NULL DEFAULT false
);

-- Sessions
CREATE FUNCTION sp_read_Session(inpIDSession int)
	RETURNS TABLE (intIDSession int, datLoggedIn timestamp, datLoggedOut timestamp, intIDAccount int) AS $$
	SELECT s.IDSession, s.LoggedIn, s.LoggedOut, s.IDAccount FROM SessionTable s WHERE s.IDSession = inpIDSession;
$$ LANGUAGE sql;

CREATE FUNCTION sp_update_Session_DeActive(IDSession int) RETURNS void AS $$
	UPDATE SessionTable s SET Active = false, LoggedOut = now() WHERE s.IDSession = $1;
$$ LANGUAGE sql;

-- Rights checks (plpgsql: Account belongs to another file)
CREATE FUNCTION spCheckRightsToFunction(IDAccount int, IDFunction int, OUT isExecute int) AS $$
DECLARE holder int := (SELECT a.IDRightsHolder FROM Account a WHERE a.IDAccount = $1);
BEGIN
	isExecute := coalesce((SELECT r."right"::int FROM Rights r WHERE r.IDRightsHolder = holder AND r.IDFunctionClass = $2 AND r.IDISObject IS NULL LIMIT 1),
		(SELECT f.DefaultRight::int FROM FunctionClass f WHERE f.IDFunctionClass = $2));
END $$ LANGUAGE plpgsql;

CREATE FUNCTION spCheckRightsToISObject(IDAccount int, IDFunction int, IDISObject int, CacheFunctionRight boolean, OUT isExecute int) AS $$
DECLARE holder int := (SELECT a.IDRightsHolder FROM Account a WHERE a.IDAccount = $1);
BEGIN
	isExecute := coalesce((SELECT r."right"::int FROM Rights r WHERE r.IDRightsHolder = holder AND r.IDFunctionClass = $2 AND r.IDISObject = $3 LIMIT 1),
		$4::int, (SELECT c.isExecute FROM spCheckRightsToFunction($1, $2) c));
END $$ LANGUAGE plpgsql;

CREATE FUNCTION sp_Check_Rights_To_Execute_Function(IDAccount int, IDFunction int, OUT isExecute int) AS $$
	SELECT coalesce(c.isExecute, 0) FROM spCheckRightsToFunction($1, $2) c;
$$ LANGUAGE sql;

-- First column: the account's right of the type to the object; second: its right to the function (function-level).
CREATE FUNCTION sp_Check_Rights(IDAccount int, IDISObject int, RightType int, IDFunction int, DefFuncValue int, CacheFuncRight boolean)
	RETURNS TABLE (ObjectRight smallint, FunctionRight int) AS $$
DECLARE holder int := (SELECT a.IDRightsHolder FROM Account a WHERE a.IDAccount = $1);
BEGIN
	RETURN QUERY SELECT coalesce((SELECT CASE $3 WHEN 2 THEN t.WRITE WHEN 3 THEN t.CHANGE WHEN 4 THEN t.DELETE WHEN 5 THEN t.EXECUTE
			WHEN 6 THEN t.READ WHEN 7 THEN t.CHANGE_RIGHTS ELSE t.ACCESS END
		FROM RightsToISObject t WHERE t.IDISObject = $2 AND t.IDRightsHolder = holder LIMIT 1), 0::smallint),
		CASE WHEN $6 THEN 1 ELSE coalesce((SELECT c.isExecute FROM spCheckRightsToFunction($1, $4) c), $5) END;
END $$ LANGUAGE plpgsql;

-- Rights holders and their rights to IS objects (read in the field order of the RightsToISObject struct)
CREATE FUNCTION sp_create_RightsHolder(intHolderType int) RETURNS int AS $$
	INSERT INTO RightsHolder (HolderType) VALUES (intHolderType) RETURNING IDRightsHolder;
$$ LANGUAGE sql;

CREATE FUNCTION sp_create_RightsToISObject(EXECUTE smallint, ACCESS smallint, READ smallint, CHANGE smallint, CHANGE_RIGHTS smallint,
	WRITE smallint, DELETE smallint, IDISObject int, IDRightsHolder int) RETURNS int AS $$
	INSERT INTO RightsToISObject (EXECUTE, ACCESS, READ, CHANGE, CHANGE_RIGHTS, WRITE, DELETE, IDISObject, IDRightsHolder)
	VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9) RETURNING IDRightsToISObject;
$$ LANGUAGE sql;

CREATE FUNCTION sp_update_RightsToISObject(EXECUTE smallint, ACCESS smallint, READ smallint, CHANGE smallint, CHANGE_RIGHTS smallint,
	WRITE smallint, DELETE smallint, IDISObject int, IDRightsHolder int) RETURNS void AS $$
	UPDATE RightsToISObject t SET EXECUTE = $1, ACCESS = $2, READ = $3, CHANGE = $4, CHANGE_RIGHTS = $5, WRITE = $6, DELETE = $7
	WHERE t.IDISObject = $8 AND t.IDRightsHolder = $9;
$$ LANGUAGE sql;

CREATE FUNCTION sp_read_RightsToISObject(IDISObject int, IDRightsHolder int)
	RETURNS TABLE (EXECUTE smallint, ACCESS smallint, READ smallint, CHANGE smallint, CHANGE_RIGHTS smallint, WRITE smallint,
		DELETE smallint, HolderID int, ISObjectID int) AS $$
	SELECT t.EXECUTE, t.ACCESS, t.READ, t.CHANGE, t.CHANGE_RIGHTS, t.WRITE, t.DELETE, t.IDRightsHolder, t.IDISObject
	FROM RightsToISObject t WHERE t.IDISObject = $1 AND t.IDRightsHolder = $2;
$$ LANGUAGE sql;

-- OrderSql: the caller's ORDER BY clause (empty for none)
CREATE FUNCTION sp_read_RightsHolderRights(IDRightsHolder int, OrderSql text DEFAULT NULL)
	RETURNS TABLE (EXECUTE smallint, ACCESS smallint, READ smallint, CHANGE smallint, CHANGE_RIGHTS smallint, WRITE smallint,
		DELETE smallint, HolderID int, ISObjectID int) AS $$
BEGIN
	RETURN QUERY EXECUTE 'SELECT t.EXECUTE, t.ACCESS, t.READ, t.CHANGE, t.CHANGE_RIGHTS, t.WRITE, t.DELETE, t.IDRightsHolder, t.IDISObject
		FROM RightsToISObject t WHERE t.IDRightsHolder = $1 ' || coalesce(OrderSql, '') USING $1;
END $$ LANGUAGE plpgsql;

-- Rights of holders to function classes, read by ReadByBindEntities (NULL object: every object)
CREATE FUNCTION sp_read_RightsByBindEntities(intIDRightHolder int, intIDFunctionClass int, intIDISObject int DEFAULT NULL) RETURNS SETOF Rights AS $$
	SELECT * FROM Rights r WHERE r.IDRightsHolder = $1 AND r.IDFunctionClass = $2 AND r.IDISObject IS NOT DISTINCT FROM $3;
$$ LANGUAGE sql;

-- Function classes (BaseModule.CreateObjectRequest / UpdateObjectRequest); a short name is unique
CREATE FUNCTION sp_create_FunctionClass(IDISObject int, Description text DEFAULT NULL, Removable boolean DEFAULT true,
	Interface boolean DEFAULT true, ShortName text DEFAULT NULL, DefaultRight boolean DEFAULT false) RETURNS int AS $$
DECLARE newID int;
BEGIN
	IF EXISTS (SELECT 1 FROM FunctionClass f WHERE f.ShortName = $5) THEN
		RAISE EXCEPTION 'DuplicatedFunction';
	END IF;
	INSERT INTO FunctionClass (IDISObject, Description, Removable, Interface, ShortName, DefaultRight)
	VALUES ($1, $2, coalesce($3, true), coalesce($4, true), $5, coalesce($6, false)) RETURNING FunctionClass.IDFunctionClass INTO newID;
	RETURN newID;
END $$ LANGUAGE plpgsql;

CREATE FUNCTION sp_update_FunctionClass(IDFunctionClass int, Description text DEFAULT NULL, Removable boolean DEFAULT true,
	Interface boolean DEFAULT true, ShortName text DEFAULT NULL, DefaultRight boolean DEFAULT false) RETURNS void AS $$
BEGIN
	IF EXISTS (SELECT 1 FROM FunctionClass f WHERE f.ShortName = $5 AND f.IDFunctionClass <> $1) THEN
		RAISE EXCEPTION 'DuplicatedFunction';
	END IF;
	UPDATE FunctionClass f SET Description = $2, Removable = coalesce($3, true), Interface = coalesce($4, true), ShortName = $5,
		DefaultRight = coalesce($6, false) WHERE f.IDFunctionClass = $1;
END $$ LANGUAGE plpgsql;
