-- RenriNix database: the tables the repositories read and write (T-SQL, SQL Server).
-- A project's operator, customer and company info is optional; deleting an info unlinks it.
-- Deleting a canal removes its observations (CanalDetail) and sensor readings (SensorData);
-- canals are deleted before their project (ProjectService.DeleteProject).

CREATE TABLE dbo.City (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    Name NVARCHAR(50) NOT NULL
);

CREATE TABLE dbo.District (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    CityId INT NOT NULL REFERENCES dbo.City (Id),
    Name NVARCHAR(50) NOT NULL
);

CREATE TABLE dbo.OperatorInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    Name NVARCHAR(100) NULL,
    Surname NVARCHAR(100) NULL,
    VehiclePlate NVARCHAR(50) NULL,
    Camera NVARCHAR(100) NULL
);

CREATE TABLE dbo.CustomerInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    Employer NVARCHAR(200) NULL,
    Name NVARCHAR(200) NULL,
    Company NVARCHAR(200) NULL,
    Competent NVARCHAR(200) NULL,
    TaxOffice NVARCHAR(100) NULL,
    TaxNumber NVARCHAR(50) NULL,
    Address NVARCHAR(500) NULL,
    City NVARCHAR(100) NULL,
    Country NVARCHAR(100) NULL,
    PhoneNumber NVARCHAR(50) NULL,
    FaxNumber NVARCHAR(50) NULL,
    GsmNumber NVARCHAR(50) NULL,
    Email NVARCHAR(200) NULL,
    Web NVARCHAR(200) NULL
);

CREATE TABLE dbo.CompanyInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Company NVARCHAR(200) NULL,
    Competent NVARCHAR(200) NULL,
    TaxOffice NVARCHAR(100) NULL,
    TaxNumber NVARCHAR(50) NULL,
    Address NVARCHAR(500) NULL,
    City NVARCHAR(100) NULL,
    Country NVARCHAR(100) NULL,
    PhoneNumber NVARCHAR(50) NULL,
    FaxNumber NVARCHAR(50) NULL,
    GsmNumber NVARCHAR(50) NULL,
    Email NVARCHAR(200) NULL,
    Web NVARCHAR(200) NULL
);

CREATE TABLE dbo.Project (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    OperatorInfoId INT NULL REFERENCES dbo.OperatorInfo (Id) ON DELETE SET NULL,
    CustomerInfoId INT NULL REFERENCES dbo.CustomerInfo (Id) ON DELETE SET NULL,
    CompanyInfoId INT NULL REFERENCES dbo.CompanyInfo (Id) ON DELETE SET NULL,
    ProjectId UNIQUEIDENTIFIER NOT NULL,
    CityId INT NOT NULL REFERENCES dbo.City (Id),
    DistrictId INT NOT NULL REFERENCES dbo.District (Id),
    Neighborhood NVARCHAR(100) NULL,
    Name NVARCHAR(200) NULL,
    Path NVARCHAR(MAX) NULL,
    Date DATETIME NOT NULL,
    ImgPath NVARCHAR(MAX) NULL,
    CreateDate DATETIME NOT NULL
);

CREATE TABLE dbo.Canal (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    CanalId UNIQUEIDENTIFIER NOT NULL,
    ProjectId INT NOT NULL REFERENCES dbo.Project (Id),
    Date DATETIME NOT NULL,
    EntryFlue NVARCHAR(100) NULL,
    ExitFlue NVARCHAR(100) NULL,
    Neighbourhood NVARCHAR(100) NULL,
    Street NVARCHAR(200) NULL,
    FlowDirection NVARCHAR(100) NULL,
    DuctDiameter NVARCHAR(100) NULL,
    DuctType NVARCHAR(100) NULL,
    ImagingReason NVARCHAR(100) NULL,
    ControlType NVARCHAR(100) NULL,
    Weather NVARCHAR(100) NULL,
    DuctProtection NVARCHAR(100) NULL,
    Meter FLOAT NOT NULL,
    VideoFilePath NVARCHAR(MAX) NULL,
    VideoDuration BIGINT NULL,
    CreateDate DATETIME NOT NULL
);

CREATE TABLE dbo.CanalDetail (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    CanalDetailId UNIQUEIDENTIFIER NOT NULL,
    CanalDetailType INT NOT NULL,
    CanalId INT NOT NULL REFERENCES dbo.Canal (Id) ON DELETE CASCADE,
    Atv NVARCHAR(50) NULL,
    Description NVARCHAR(MAX) NULL,
    Description2 NVARCHAR(MAX) NULL,
    Picture1 NVARCHAR(MAX) NULL,
    Picture2 NVARCHAR(MAX) NULL,
    VideoTime BIGINT NULL,
    Position FLOAT NULL,
    CreateDate DATETIME NOT NULL
);

CREATE TABLE dbo.SensorData (
    Id BIGINT IDENTITY(1,1) PRIMARY KEY,
    CanalId INT NOT NULL REFERENCES dbo.Canal (Id) ON DELETE CASCADE,
    Slope FLOAT NOT NULL,
    Meter FLOAT NOT NULL
);

CREATE TABLE dbo.PreDefinedValue (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    ValueType NVARCHAR(50) NOT NULL,
    Code NVARCHAR(50) NULL,
    Value NVARCHAR(500) NULL
);

CREATE TABLE dbo.Setting (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    Name NVARCHAR(200) NOT NULL,
    Value NVARCHAR(MAX) NULL
);
