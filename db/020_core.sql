-- Core jobs of BaseModule: symmetric keys, records with a long key and a protected column, language texts, lookups.
--
-- Encryption convention (SQL Server's symmetric keys on pgcrypto), for every db file:
--  * SymmetricKey holds a key's secret, encrypted (pgp_sym_encrypt) by the password of the certificate that opens it,
--    or, for a key opened by an asymmetric key (held by the server), by that asymmetric key's name.
--  * open_symmetric_key / close_symmetric_key (what the stand-in makes of OPEN / CLOSE SYMMETRIC KEY) check the key
--    and keep the keys open in this session in the setting microcore.open_keys (JSON: lower-case key name -> secret).
--  * encrypt_by_key(keyname, text) -> bytea and decrypt_by_key(bytea) -> text mirror EncryptByKey / DecryptByKey:
--    NULL when the key is not open in this session.
--  * A protected column is bytea: a procedure called with bitEncryptData = true writes encrypt_by_key(strKeyName, value)
--    and reads decrypt_by_key(column); with false it keeps the text as UTF-8 bytes.
CREATE EXTENSION IF NOT EXISTS pgcrypto;

CREATE TABLE SymmetricKey (
	KeyName text,
	Decryptor text,
	Secret bytea,
	PRIMARY KEY (KeyName, Decryptor)
);

-- password NULL: the key is opened by the asymmetric key named in certificate
CREATE FUNCTION open_symmetric_key(key text, certificate text, password text) RETURNS void AS $$
DECLARE
	stored bytea;
	secret text;
BEGIN
	SELECT k.Secret INTO stored FROM SymmetricKey k WHERE lower(k.KeyName) = lower($1) AND lower(k.Decryptor) = lower($2);
	IF NOT FOUND THEN
		RAISE EXCEPTION 'Cannot find the symmetric key ''%'', because it does not exist or you do not have permission.', $1;
	END IF;
	BEGIN
		secret := pgp_sym_decrypt(stored, coalesce($3, $2));
	EXCEPTION WHEN OTHERS THEN
		RAISE EXCEPTION 'An error occurred during decryption.';
	END;
	PERFORM set_config('microcore.open_keys', (coalesce(nullif(current_setting('microcore.open_keys', true), ''), '{}')::jsonb
		|| jsonb_build_object(lower($1), secret))::text, false);
END $$ LANGUAGE plpgsql;

CREATE FUNCTION close_symmetric_key(key text) RETURNS void AS $$
BEGIN
	IF NOT EXISTS (SELECT 1 FROM SymmetricKey k WHERE lower(k.KeyName) = lower($1)) THEN
		RAISE EXCEPTION 'Cannot find the symmetric key ''%'', because it does not exist or you do not have permission.', $1;
	END IF;
	PERFORM set_config('microcore.open_keys', (coalesce(nullif(current_setting('microcore.open_keys', true), ''), '{}')::jsonb
		- lower($1))::text, false);
END $$ LANGUAGE plpgsql;

CREATE FUNCTION encrypt_by_key(keyname text, data text) RETURNS bytea AS $$
	SELECT pgp_sym_encrypt($2, coalesce(nullif(current_setting('microcore.open_keys', true), ''), '{}')::jsonb ->> lower($1));
$$ LANGUAGE sql;

-- tries the keys open in this session, as DecryptByKey finds the key the data was encrypted by
CREATE FUNCTION decrypt_by_key(data bytea) RETURNS text AS $$
DECLARE
	secret text;
BEGIN
	FOR secret IN SELECT k.value FROM jsonb_each_text(coalesce(nullif(current_setting('microcore.open_keys', true), ''), '{}')::jsonb) k LOOP
		BEGIN
			RETURN pgp_sym_decrypt($1, secret);
		EXCEPTION WHEN OTHERS THEN
			-- encrypted by another key
		END;
	END LOOP;
	RETURN NULL;
END $$ LANGUAGE plpgsql;

-- Notes on IS objects: records with a long key and a protected text
CREATE TABLE IS_note (
	IDNote bigserial PRIMARY KEY,
	IDISObject int,
	NoteType int,
	Body bytea
);

CREATE FUNCTION sp_create_Note(IDISObject int, NoteType int, Body text, bitEncryptData boolean DEFAULT false,
	strKeyName text DEFAULT NULL) RETURNS bigint AS $$
	INSERT INTO IS_note (IDISObject, NoteType, Body)
	VALUES ($1, $2, CASE WHEN $4 THEN encrypt_by_key($5, $3) ELSE convert_to($3, 'UTF8') END)
	RETURNING IDNote;
$$ LANGUAGE sql;

CREATE FUNCTION sp_read_Note(intIDNote bigint, bitEncryptData boolean DEFAULT false, strKeyname text DEFAULT NULL)
	RETURNS TABLE (IDNote bigint, IDISObject int, NoteType int, Body text) AS $$
	SELECT n.IDNote, n.IDISObject, n.NoteType, CASE WHEN $2 THEN decrypt_by_key(n.Body) ELSE convert_from(n.Body, 'UTF8') END
	FROM IS_note n WHERE n.IDNote = $1;
$$ LANGUAGE sql;

-- by the foreign keys: the first note of that type on the object
CREATE FUNCTION sp_read_NoteByObject(intIDISObject int, intNoteType int, bitEncryptData boolean DEFAULT false,
	strKeyname text DEFAULT NULL) RETURNS TABLE (IDNote bigint, IDISObject int, NoteType int, Body text) AS $$
	SELECT r.* FROM IS_note n, sp_read_Note(n.IDNote, $3, $4) r WHERE n.IDISObject = $1 AND n.NoteType = $2 ORDER BY n.IDNote;
$$ LANGUAGE sql;

CREATE FUNCTION sp_delete_Note(intIDNote bigint, bitforceDelete boolean) RETURNS void AS $$
	DELETE FROM IS_note WHERE IDNote = $1;
$$ LANGUAGE sql;

-- Language texts of IS objects (the language table of IS_object, suffix _T)
CREATE TABLE Language (
	IDLanguage int PRIMARY KEY,
	Name text
);

CREATE TABLE IS_object_T (
	IDISObject int,
	IDLanguage int,
	Name text,
	PRIMARY KEY (IDISObject, IDLanguage)
);

-- the object with its text in the language, else in the default language (int and long keys)
CREATE FUNCTION sp_read_ISObjectWithLang(intIDISObject bigint, intIDLanguage int, intIDDefLanguage int DEFAULT NULL)
	RETURNS TABLE (IDISObject int, TextID text, ExternalID text, IDLanguage int, Name text) AS $$
	SELECT o.IDISObject, o.TextID, o.ExternalID, t.IDLanguage, t.Name
	FROM IS_object o LEFT JOIN LATERAL (SELECT * FROM IS_object_T t WHERE t.IDISObject = o.IDISObject AND t.IDLanguage IN ($2, $3)
		ORDER BY t.IDLanguage = $2 DESC LIMIT 1) t ON true
	WHERE o.IDISObject = $1;
$$ LANGUAGE sql;

-- Lookups
CREATE FUNCTION sp_read_LanguageIDs() RETURNS TABLE (IDLanguage int, Name text) AS $$
	SELECT l.IDLanguage, l.Name FROM Language l;
$$ LANGUAGE sql;

CREATE FUNCTION sp_read_ISObjectIDs(intIDISObjectType int) RETURNS TABLE (IDISObject int, TextID text) AS $$
	SELECT o.IDISObject, o.TextID FROM IS_object o WHERE o.IDISObjectType = $1 AND o.TextID IS NOT NULL;
$$ LANGUAGE sql;

-- one object's external-ID row, or (no row id) those of all objects that have one
CREATE FUNCTION sp_read_ISObjectExternalIDs(intRowID int DEFAULT NULL) RETURNS TABLE (IDISObject int, ExternalID text) AS $$
	SELECT o.IDISObject, o.ExternalID FROM IS_object o WHERE o.IDISObject = $1 OR ($1 IS NULL AND o.ExternalID IS NOT NULL);
$$ LANGUAGE sql;

CREATE FUNCTION sp_read_ISObjectIDFromExtID(IDISObject text) RETURNS SETOF IS_object AS $$
	SELECT * FROM IS_object o WHERE o.ExternalID = $1;
$$ LANGUAGE sql;

-- ExternalID and the value of a column of the language table IS_object_T in a language
CREATE FUNCTION sp_read_ISObjectExtID_ByProp("column" text, LangID int) RETURNS TABLE (ExternalID text, Value text) AS $$
BEGIN
	RETURN QUERY EXECUTE format('SELECT o.ExternalID, t.%I::text FROM IS_object o JOIN IS_object_T t ON t.IDISObject = o.IDISObject
		WHERE t.IDLanguage = $1 AND o.ExternalID IS NOT NULL', lower($1)) USING $2;
END $$ LANGUAGE plpgsql;

-- ExternalID and the value of a column of a table given as [name]
CREATE FUNCTION sp_read_extid_ByPropDef("column" text, "table" text) RETURNS TABLE (ExternalID text, Value text) AS $$
BEGIN
	RETURN QUERY EXECUTE format('SELECT ExternalID, %I::text FROM %I WHERE ExternalID IS NOT NULL', lower($1), lower(btrim($2, '[]')));
END $$ LANGUAGE plpgsql;
