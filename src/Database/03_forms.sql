CREATE TABLE tblForms (
    FormsID INT NOT NULL PRIMARY KEY,
    FormCode INT NOT NULL,
    FormName NVARCHAR(200) NOT NULL,
    FirstNo INT NOT NULL,
    ResetCounter BIT NOT NULL,
    OperKind INT NOT NULL
);

CREATE TABLE tblFormsProperties (
    FormsPropertiesID INT NOT NULL PRIMARY KEY,
    FormName NVARCHAR(200) NOT NULL,
    Text NVARCHAR(400) NULL,
    Width INT NOT NULL,
    Height INT NOT NULL,
    LanguageID INT NOT NULL
);

CREATE TABLE tblFormControlsProperties (
    FormControlsPropertiesID INT NOT NULL PRIMARY KEY,
    ControlName NVARCHAR(200) NOT NULL,
    Text NVARCHAR(400) NULL,
    LocationLeft INT NOT NULL,
    LocationTop INT NOT NULL,
    LanguageID INT NOT NULL,
    FormsPropertiesID INT NOT NULL,
    Width INT NOT NULL,
    Height INT NOT NULL,
    ControlType NVARCHAR(100) NULL
);

CREATE TABLE tblFormGridProperties (
    FormGridPropertiesID INT NOT NULL PRIMARY KEY,
    FormControlsPropertiesID INT NOT NULL,
    ColumnName NVARCHAR(200) NOT NULL,
    ColumnText NVARCHAR(400) NULL,
    LanguageID INT NOT NULL
);

CREATE TABLE tblFormPropertyTemplates (
    GTmplID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    NameSpace NVARCHAR(200) NOT NULL,
    FormName NVARCHAR(200) NOT NULL,
    GuCode UNIQUEIDENTIFIER NOT NULL
);

CREATE TABLE tblFormGridExProperties (
    GTmplID UNIQUEIDENTIFIER NOT NULL,
    GridName NVARCHAR(200) NOT NULL,
    ColumnKey NVARCHAR(200) NOT NULL,
    Width INT NOT NULL,
    Visible BIT NOT NULL,
    Position INT NOT NULL,
    PRIMARY KEY (GTmplID, GridName, ColumnKey)
);

CREATE TABLE tblFormsToTblCoding (
    GFormsToTblCoding UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    FormsID INT NOT NULL,
    GAccID UNIQUEIDENTIFIER NOT NULL,
    Description NVARCHAR(400) NULL
);

CREATE TABLE tblBabat (
    GBabatID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    BabatName NVARCHAR(200) NOT NULL
);

CREATE TABLE tblUserToBabat (
    GUserToBabatID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    GuCode UNIQUEIDENTIFIER NOT NULL,
    GBabatID UNIQUEIDENTIFIER NOT NULL
);

CREATE TABLE tblFormsToBabat (
    FormsID INT NOT NULL,
    GBabatID UNIQUEIDENTIFIER NOT NULL,
    PRIMARY KEY (FormsID, GBabatID)
);
