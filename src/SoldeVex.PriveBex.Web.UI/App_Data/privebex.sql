-- PriveBex database (PostgreSQL). Loaded by scripts/db.sh; safe to load more than once.

-- The user tables that DevtController.DeleteUser clears.
CREATE TABLE IF NOT EXISTS suser (
    "UserName"   varchar(50)  NOT NULL PRIMARY KEY,
    email        varchar(100),
    is_locked    boolean      NOT NULL DEFAULT false
);

CREATE TABLE IF NOT EXISTS susergeneraldata (
    "UserName"   varchar(50)  NOT NULL PRIMARY KEY,
    full_name    varchar(100),
    birth_date   date
);

CREATE TABLE IF NOT EXISTS suserpersonalization (
    "UserName"   varchar(50)  NOT NULL PRIMARY KEY,
    lang_id      varchar(10),
    theme        varchar(50)
);

CREATE TABLE IF NOT EXISTS suserprofile (
    "UserName"   varchar(50)  NOT NULL,
    profile_id   varchar(50)  NOT NULL,
    PRIMARY KEY ("UserName", profile_id)
);

CREATE TABLE IF NOT EXISTS suserrole (
    "UserName"   varchar(50)  NOT NULL,
    role_id      varchar(50)  NOT NULL,
    PRIMARY KEY ("UserName", role_id)
);

-- The dashboard's languages (QuerySQLServer.Query_ListOfLanguage).
CREATE TABLE IF NOT EXISTS slanguage (
    "LangId"      varchar(10)  NOT NULL PRIMARY KEY,
    "Description" varchar(100) NOT NULL
);

INSERT INTO slanguage ("LangId", "Description") VALUES
    ('EN', 'English'),
    ('IDN', 'Indonesia')
ON CONFLICT DO NOTHING;

-- The dashboard's saved variants (MsSQLServer.SaveVariantData).
CREATE TABLE IF NOT EXISTS svariant (
    variant_name    varchar(100) NOT NULL,
    variant_version varchar(50),
    variant_group   varchar(100),
    page_name       varchar(200) NOT NULL,
    data            text,
    PRIMARY KEY (variant_name, page_name)
);
