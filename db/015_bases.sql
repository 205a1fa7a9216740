-- Base jobs: logged requests, IS object types, nests, lists, global settings, language texts, layout.
CREATE TABLE LoggedRequest (
	IDLoggedRequest serial PRIMARY KEY,
	RequestType smallint,
	LoggedOn timestamp,
	Params text,
	IDAccount int
);

CREATE FUNCTION sp_create_LoggedRequest(RequestType smallint, LoggedOn timestamp, Params text DEFAULT NULL, IDAccount int DEFAULT NULL) RETURNS void AS $$
	INSERT INTO LoggedRequest (RequestType, LoggedOn, Params, IDAccount) VALUES ($1, $2, $3, $4);
$$ LANGUAGE sql;

-- Object changes recorded for data exchange (ISObjectModule.SaveObjectChanges).
CREATE TABLE ObjectChanges (
	IDObjectChanges serial PRIMARY KEY,
	IDObject int,
	ISObjectType int,
	IDISObject int,
	SaveState int,
	Props text,
	PropStates text,
	ExternalID text,
	ConfigName text
);

CREATE FUNCTION exch_sp_save_objectchanges(intIDObject int, intISObjectType int, intIDISobject int, intSaveState int,
	strProps text DEFAULT NULL, strPropStates text DEFAULT NULL, strExternalID text DEFAULT NULL, strConfigName text DEFAULT NULL) RETURNS void AS $$
	INSERT INTO ObjectChanges (IDObject, ISObjectType, IDISObject, SaveState, Props, PropStates, ExternalID, ConfigName)
	VALUES ($1, $2, $3, $4, $5, $6, $7, $8);
$$ LANGUAGE sql;

CREATE TABLE ISObjectType (
	IDISObjectType serial PRIMARY KEY,
	EXECUTEEnabled boolean NOT NULL DEFAULT false,
	ACCESSEnabled boolean NOT NULL DEFAULT true,
	READEnabled boolean NOT NULL DEFAULT true,
	CHANGEEnabled boolean NOT NULL DEFAULT true,
	CHANGERIGHTSEnabled boolean NOT NULL DEFAULT true,
	WRITEEnabled boolean NOT NULL DEFAULT true,
	DELETEEnabled boolean NOT NULL DEFAULT true,
	Description text,
	ConfigName text,
	ConfigCollection text
);

-- an IS object type is named by its ConfigName
CREATE FUNCTION sp_read_ISObjectTypeByName(strName text) RETURNS SETOF ISObjectType AS $$
	SELECT * FROM ISObjectType WHERE ConfigName = strName;
$$ LANGUAGE sql;

CREATE FUNCTION sp_update_ISObjectType(intIDISObjectType int, EXECUTEEnabled boolean, ACCESSEnabled boolean, READEnabled boolean,
	CHANGEEnabled boolean, CHANGERIGHTSEnabled boolean, WRITEEnabled boolean, DELETEEnabled boolean,
	Description text DEFAULT NULL, ConfigName text DEFAULT NULL, ConfigCollection text DEFAULT NULL) RETURNS void AS $$
	UPDATE ISObjectType SET EXECUTEEnabled = $2, ACCESSEnabled = $3, READEnabled = $4, CHANGEEnabled = $5, CHANGERIGHTSEnabled = $6,
		WRITEEnabled = $7, DELETEEnabled = $8, Description = $9, ConfigName = $10, ConfigCollection = $11
	WHERE IDISObjectType = $1;
$$ LANGUAGE sql;

CREATE TABLE Nest (
	IDNest serial PRIMARY KEY,
	TextID text,
	DataProcessingConditions text,
	UseBuyingPriceListInPriceCalculations smallint
);

CREATE FUNCTION sp_read_NestByTextID(strTextID text) RETURNS SETOF Nest AS $$
	SELECT * FROM Nest WHERE TextID = strTextID;
$$ LANGUAGE sql;

-- Global settings: section -> sub-section -> value
CREATE TABLE GlobalSettSection (
	IDGlobalSettSection serial PRIMARY KEY,
	IDISObject int,
	SectionCode text,
	TemplatePrecompileRequired boolean NOT NULL DEFAULT false
);

CREATE TABLE GlobalSettSubSection (
	IDGlobalSettSubSection serial PRIMARY KEY,
	IDGlobalSettSection int,
	Description text,
	SubSectionCode text
);

CREATE TABLE GlobalSettValue (
	IDGlobalSettValue serial PRIMARY KEY,
	IDGlobalSettSubSection int,
	KeyName text,
	Value text,
	ValueType text,
	DefaultValue text,
	ExchangeDisabled boolean NOT NULL DEFAULT false
);

CREATE FUNCTION sp_read_SectionByName(strSection text) RETURNS SETOF GlobalSettSection AS $$
	SELECT * FROM GlobalSettSection WHERE SectionCode = strSection;
$$ LANGUAGE sql;

CREATE FUNCTION sp_read_SubSectionByName(strSection text, strSubSection text) RETURNS SETOF GlobalSettSubSection AS $$
	SELECT ss.* FROM GlobalSettSubSection ss JOIN GlobalSettSection s ON s.IDGlobalSettSection = ss.IDGlobalSettSection
	WHERE s.SectionCode = strSection AND ss.SubSectionCode = strSubSection;
$$ LANGUAGE sql;

CREATE FUNCTION sp_read_SettingByKey(strSection text, strSubSection text, strKeyName text) RETURNS SETOF GlobalSettValue AS $$
	SELECT v.* FROM GlobalSettValue v JOIN GlobalSettSubSection ss ON ss.IDGlobalSettSubSection = v.IDGlobalSettSubSection
		JOIN GlobalSettSection s ON s.IDGlobalSettSection = ss.IDGlobalSettSection
	WHERE s.SectionCode = strSection AND ss.SubSectionCode = strSubSection AND v.KeyName = strKeyName;
$$ LANGUAGE sql;

-- Language-dependant objects and their texts per language
CREATE TABLE LanguageDependant (
	IDLanguageDependant serial PRIMARY KEY
);

CREATE TABLE LanguageAttrs (
	IDRow serial PRIMARY KEY,
	Name text,
	Description text,
	IDLanguage int,
	IDLanguageDependant int,
	Disabled boolean NOT NULL DEFAULT false
);

CREATE FUNCTION sp_create_LanguageDependant() RETURNS int AS $$
	INSERT INTO LanguageDependant DEFAULT VALUES RETURNING IDLanguageDependant;
$$ LANGUAGE sql;

-- deletes the object with its texts
CREATE FUNCTION sp_delete_LanguageDependant(intIDLanguageDependant int) RETURNS void AS $$
	DELETE FROM LanguageAttrs WHERE IDLanguageDependant = intIDLanguageDependant;
	DELETE FROM LanguageDependant WHERE IDLanguageDependant = intIDLanguageDependant;
$$ LANGUAGE sql;

CREATE FUNCTION sp_create_LanguageAttrs(name text DEFAULT NULL, description text DEFAULT NULL, intIDLanguageDependant int DEFAULT NULL,
	intIDLanguage int DEFAULT NULL) RETURNS void AS $$
	INSERT INTO LanguageAttrs (Name, Description, IDLanguageDependant, IDLanguage) VALUES ($1, $2, $3, $4);
$$ LANGUAGE sql;

CREATE FUNCTION sp_read_LangAttributes(intIDLanguage int, intIDLanguageDependant int) RETURNS SETOF LanguageAttrs AS $$
	SELECT * FROM LanguageAttrs a WHERE a.IDLanguage = intIDLanguage AND a.IDLanguageDependant = intIDLanguageDependant;
$$ LANGUAGE sql;

-- Layout identifiers (LayoutModule)
CREATE TABLE PageIdent (IDPageIdent serial PRIMARY KEY, Name text, DefaultBit boolean NOT NULL DEFAULT false);
CREATE TABLE ImageIdent (IDImageIdent serial PRIMARY KEY, Name text);
CREATE TABLE UserText (IDUserText serial PRIMARY KEY, Identifier text, Text text);
CREATE TABLE Tag (IDTag serial PRIMARY KEY, Name text);
CREATE TABLE TemplateUsageType (IDTemplateUsageType serial PRIMARY KEY, Name text);
CREATE TABLE Profile (IDProfile serial PRIMARY KEY, IsDefault boolean NOT NULL DEFAULT false);

CREATE FUNCTION sp_read_PageIdentByName(pageidentname text) RETURNS SETOF PageIdent AS $$
	SELECT * FROM PageIdent WHERE Name = pageidentname;
$$ LANGUAGE sql;

CREATE FUNCTION sp_read_PageIdentByDefaultBit(defaultbit boolean) RETURNS SETOF PageIdent AS $$
	SELECT * FROM PageIdent p WHERE p.DefaultBit = sp_read_PageIdentByDefaultBit.defaultbit ORDER BY IDPageIdent;
$$ LANGUAGE sql;

CREATE FUNCTION sp_read_ImageIdentByName(imageidentname text) RETURNS SETOF ImageIdent AS $$
	SELECT * FROM ImageIdent WHERE Name = imageidentname;
$$ LANGUAGE sql;

CREATE FUNCTION sp_read_UserTextByIdent(strUserTextIdentifier text) RETURNS SETOF UserText AS $$
	SELECT * FROM UserText WHERE Identifier = strUserTextIdentifier;
$$ LANGUAGE sql;

CREATE FUNCTION sp_read_TagByName(tagname text) RETURNS SETOF Tag AS $$
	SELECT * FROM Tag WHERE Name = tagname;
$$ LANGUAGE sql;

CREATE FUNCTION sp_read_TemplateUsageTypeByName(strTemplateUsageTypeName text) RETURNS SETOF TemplateUsageType AS $$
	SELECT * FROM TemplateUsageType WHERE Name = strTemplateUsageTypeName;
$$ LANGUAGE sql;

CREATE FUNCTION sp_read_ProfileByDefaultBit(bitIsDefault boolean) RETURNS SETOF Profile AS $$
	SELECT * FROM Profile WHERE IsDefault = bitIsDefault ORDER BY IDProfile;
$$ LANGUAGE sql;
