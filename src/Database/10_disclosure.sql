CREATE TABLE tblFinancialCashFlowClassificationSet (
    CashFlowClassificationSetID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    FinancialYear INT NOT NULL,
    SetNo INT NOT NULL,
    TaxonomyVersionID UNIQUEIDENTIFIER NOT NULL,
    StatusCode TINYINT NOT NULL,
    SourceSetID UNIQUEIDENTIFIER NULL,
    CreatedAt DATETIME NOT NULL
);

CREATE TABLE tblFinancialCashFlowClassification (
    CashFlowClassificationSetID UNIQUEIDENTIFIER NOT NULL,
    GAccID UNIQUEIDENTIFIER NOT NULL,
    DirectionCode TINYINT NOT NULL,
    TargetTaxonomyLineID UNIQUEIDENTIFIER NOT NULL,
    Reason NVARCHAR(500) NULL
);

CREATE TABLE tblFinancialDisclosureTemplate (
    DisclosureCode NVARCHAR(100) NOT NULL PRIMARY KEY,
    NoteNo INT NOT NULL,
    TitleFa NVARCHAR(200) NOT NULL
);

CREATE TABLE tblFinancialRelatedParty (
    RelatedPartyID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    GSubDetailID UNIQUEIDENTIFIER NOT NULL,
    RelationTitleFa NVARCHAR(200) NULL,
    PartyTitleOverride NVARCHAR(200) NULL,
    UpdatedBy UNIQUEIDENTIFIER NULL,
    IsActive BIT NOT NULL
);

CREATE TABLE tblFinancialTaxManualRow (
    TaxManualRowID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    ReportingRunID UNIQUEIDENTIFIER NOT NULL,
    SectionCode NVARCHAR(50) NOT NULL,
    RowTitleFa NVARCHAR(200) NOT NULL,
    Amount DECIMAL(18,4) NOT NULL,
    SortOrder INT NOT NULL,
    IsActive BIT NOT NULL
);

CREATE TABLE tblFinancialBorrowingManualRow (
    BorrowingRowID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    ReportingRunID UNIQUEIDENTIFIER NOT NULL,
    LenderName NVARCHAR(200) NOT NULL,
    CurrentAmount DECIMAL(18,4) NOT NULL,
    ComparativeAmount DECIMAL(18,4) NULL,
    SortOrder INT NOT NULL,
    IsActive BIT NOT NULL
);

INSERT INTO tblFinancialDisclosureTemplate (DisclosureCode, NoteNo, TitleFa) VALUES
('NOTE.CASH', 1, 'موجودی نقد'),
('NOTE.RECEIVABLES', 2, 'دریافتنی‌های تجاری و سایر دریافتنی‌ها'),
('NOTE.INVENTORY', 3, 'موجودی مواد و کالا'),
('NOTE.PPE', 4, 'دارایی‌های ثابت مشهود'),
('NOTE.RELATED_PARTIES', 5, 'معاملات با اشخاص وابسته'),
('NOTE.BORROWINGS_MANUAL', 6, 'تسهیلات مالی'),
('NOTE.TAX', 7, 'مالیات بر درآمد');

-- Cash-flow lines: sections (type 6) and the lines that cash movements are classified into (type 5); runs leave them out.
INSERT INTO tblFinancialTaxonomyLine (TaxonomyLineID, TaxonomyVersionID, LineCode, TitleFa, StatementCode, ParentLineCode, LineTypeCode, BalanceSign, SortOrder, AllowMapping, IsActive, DisclosureCode) VALUES
('f0000000-0000-0000-0001-000000000101', 'f0000000-0000-0000-0000-000000000001', 'FS.CF.OP', 'جریان‌های نقدی حاصل از فعالیت‌های عملیاتی', 'CF', NULL, 6, 1, 600, 0, 1, NULL),
('f0000000-0000-0000-0001-000000000102', 'f0000000-0000-0000-0000-000000000001', 'FS.CF.OP.CUSTOMER_RECEIPTS', 'دریافت‌های نقدی از مشتریان', 'CF', 'FS.CF.OP', 5, 1, 610, 0, 1, NULL),
('f0000000-0000-0000-0001-000000000103', 'f0000000-0000-0000-0000-000000000001', 'FS.CF.OP.OTHER_OPER_RECEIPTS', 'سایر دریافت‌های عملیاتی', 'CF', 'FS.CF.OP', 5, 1, 620, 0, 1, NULL),
('f0000000-0000-0000-0001-000000000104', 'f0000000-0000-0000-0000-000000000001', 'FS.CF.OP.SUPPLIER_PAYMENTS', 'پرداخت‌های نقدی به تأمین‌کنندگان', 'CF', 'FS.CF.OP', 5, -1, 630, 0, 1, NULL),
('f0000000-0000-0000-0001-000000000105', 'f0000000-0000-0000-0000-000000000001', 'FS.CF.OP.EMPLOYEE_PAYMENTS', 'پرداخت‌های نقدی به کارکنان', 'CF', 'FS.CF.OP', 5, -1, 640, 0, 1, NULL),
('f0000000-0000-0000-0001-000000000106', 'f0000000-0000-0000-0000-000000000001', 'FS.CF.OP.OTHER_OPER_PAYMENTS', 'سایر پرداخت‌های عملیاتی', 'CF', 'FS.CF.OP', 5, -1, 650, 0, 1, NULL),
('f0000000-0000-0000-0001-000000000107', 'f0000000-0000-0000-0000-000000000001', 'FS.CF.OP.INTEREST_RECEIVED', 'سود دریافتی', 'CF', 'FS.CF.OP', 5, 1, 660, 0, 1, NULL),
('f0000000-0000-0000-0001-000000000108', 'f0000000-0000-0000-0000-000000000001', 'FS.CF.OP.INTEREST_PAID', 'سود پرداختی بابت تسهیلات', 'CF', 'FS.CF.OP', 5, -1, 670, 0, 1, NULL),
('f0000000-0000-0000-0001-000000000109', 'f0000000-0000-0000-0000-000000000001', 'FS.CF.OP.INCOME_TAX_PAID', 'پرداخت‌های نقدی بابت مالیات بر درآمد', 'CF', 'FS.CF.OP', 5, -1, 680, 0, 1, NULL),
('f0000000-0000-0000-0001-000000000110', 'f0000000-0000-0000-0000-000000000001', 'FS.CF.INV', 'جریان‌های نقدی حاصل از فعالیت‌های سرمایه‌گذاری', 'CF', NULL, 6, 1, 700, 0, 1, NULL),
('f0000000-0000-0000-0001-000000000111', 'f0000000-0000-0000-0000-000000000001', 'FS.CF.INV.PPE_SALE', 'دریافت‌های نقدی حاصل از فروش دارایی‌های ثابت مشهود', 'CF', 'FS.CF.INV', 5, 1, 710, 0, 1, NULL),
('f0000000-0000-0000-0001-000000000112', 'f0000000-0000-0000-0000-000000000001', 'FS.CF.INV.PPE_PURCHASE', 'پرداخت‌های نقدی برای خرید دارایی‌های ثابت مشهود', 'CF', 'FS.CF.INV', 5, -1, 720, 0, 1, NULL),
('f0000000-0000-0000-0001-000000000113', 'f0000000-0000-0000-0000-000000000001', 'FS.CF.INV.LOAN_COLLECTION', 'دریافت‌های نقدی حاصل از استرداد تسهیلات اعطایی', 'CF', 'FS.CF.INV', 5, 1, 730, 0, 1, NULL),
('f0000000-0000-0000-0001-000000000114', 'f0000000-0000-0000-0000-000000000001', 'FS.CF.INV.LOAN_GIVEN', 'پرداخت‌های نقدی بابت تسهیلات اعطایی', 'CF', 'FS.CF.INV', 5, -1, 740, 0, 1, NULL),
('f0000000-0000-0000-0001-000000000115', 'f0000000-0000-0000-0000-000000000001', 'FS.CF.FIN', 'جریان‌های نقدی حاصل از فعالیت‌های تأمین مالی', 'CF', NULL, 6, 1, 800, 0, 1, NULL),
('f0000000-0000-0000-0001-000000000116', 'f0000000-0000-0000-0000-000000000001', 'FS.CF.FIN.CAPITAL_RECEIPT', 'دریافت‌های نقدی حاصل از افزایش سرمایه', 'CF', 'FS.CF.FIN', 5, 1, 810, 0, 1, NULL),
('f0000000-0000-0000-0001-000000000117', 'f0000000-0000-0000-0000-000000000001', 'FS.CF.FIN.BORROW_RECEIPT', 'دریافت‌های نقدی حاصل از تسهیلات', 'CF', 'FS.CF.FIN', 5, 1, 820, 0, 1, NULL),
('f0000000-0000-0000-0001-000000000118', 'f0000000-0000-0000-0000-000000000001', 'FS.CF.FIN.BORROW_REPAYMENT', 'پرداخت‌های نقدی بابت اصل تسهیلات', 'CF', 'FS.CF.FIN', 5, -1, 830, 0, 1, NULL),
('f0000000-0000-0000-0001-000000000119', 'f0000000-0000-0000-0000-000000000001', 'FS.CF.FIN.DIVIDEND_PAYMENT', 'پرداخت‌های نقدی بابت سود سهام', 'CF', 'FS.CF.FIN', 5, -1, 840, 0, 1, NULL);
