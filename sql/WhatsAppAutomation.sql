-- Schema of the shop database tables and stored procedures that the WhatsApp back end reads,
-- with the settings rows its jobs need. T-SQL for SQL Server; batches separated by GO.

CREATE TABLE APOS_ActiveFeature (
    Module_Name VARCHAR(100) NOT NULL,
    Active BIT NOT NULL
);
INSERT INTO APOS_ActiveFeature (Module_Name, Active) VALUES ('WhatsApp Automation', 1);
GO

-- The link prefix per API type; the Send methods append the mobile number.
CREATE TABLE APOS_SMSAPI (
    MessageType VARCHAR(20) NOT NULL,
    APIType VARCHAR(100) NOT NULL,
    IsEnabled BIT NOT NULL,
    SMSAPI VARCHAR(1050)
);
INSERT INTO APOS_SMSAPI (MessageType, APIType, IsEnabled, SMSAPI) VALUES ('WhatsApp', 'SMS WhatsApp', 1, 'https://web.whatsapp.com/send?phone=91');
INSERT INTO APOS_SMSAPI (MessageType, APIType, IsEnabled, SMSAPI) VALUES ('WhatsApp', 'SMS Bill Amount', 1, 'https://web.whatsapp.com/send?phone=91');
INSERT INTO APOS_SMSAPI (MessageType, APIType, IsEnabled, SMSAPI) VALUES ('WhatsApp', 'SMS Bill Amount(Admin)', 1, 'https://web.whatsapp.com/send?phone=91');
INSERT INTO APOS_SMSAPI (MessageType, APIType, IsEnabled, SMSAPI) VALUES ('WhatsApp', 'SMS Bill Modify Amount(Admin)', 1, 'https://web.whatsapp.com/send?phone=91');
INSERT INTO APOS_SMSAPI (MessageType, APIType, IsEnabled, SMSAPI) VALUES ('WhatsApp', 'SMS Bill Cancel Amount(Admin)', 1, 'https://web.whatsapp.com/send?phone=91');
INSERT INTO APOS_SMSAPI (MessageType, APIType, IsEnabled, SMSAPI) VALUES ('WhatsApp', 'SMS Job Amount', 1, 'https://web.whatsapp.com/send?phone=91');
INSERT INTO APOS_SMSAPI (MessageType, APIType, IsEnabled, SMSAPI) VALUES ('WhatsApp', 'SMS Job Amount(Admin)', 1, 'https://web.whatsapp.com/send?phone=91');
INSERT INTO APOS_SMSAPI (MessageType, APIType, IsEnabled, SMSAPI) VALUES ('WhatsApp', 'SMS Job Modify Amount(Admin)', 1, 'https://web.whatsapp.com/send?phone=91');
INSERT INTO APOS_SMSAPI (MessageType, APIType, IsEnabled, SMSAPI) VALUES ('WhatsApp', 'SMS Job Cancel Amount(Admin)', 1, 'https://web.whatsapp.com/send?phone=91');
INSERT INTO APOS_SMSAPI (MessageType, APIType, IsEnabled, SMSAPI) VALUES ('WhatsApp', 'SMS Job Reference Point', 1, 'https://web.whatsapp.com/send?phone=91');
INSERT INTO APOS_SMSAPI (MessageType, APIType, IsEnabled, SMSAPI) VALUES ('WhatsApp', 'SMS Job Point', 1, 'https://web.whatsapp.com/send?phone=91');
INSERT INTO APOS_SMSAPI (MessageType, APIType, IsEnabled, SMSAPI) VALUES ('WhatsApp', 'SMS Package Total/Ser/Bal Amount', 1, 'https://web.whatsapp.com/send?phone=91');
INSERT INTO APOS_SMSAPI (MessageType, APIType, IsEnabled, SMSAPI) VALUES ('WhatsApp', 'SMS Appoint Amount', 1, 'https://web.whatsapp.com/send?phone=91');
INSERT INTO APOS_SMSAPI (MessageType, APIType, IsEnabled, SMSAPI) VALUES ('WhatsApp', 'SMS Appoint Amount(Admin)', 1, 'https://web.whatsapp.com/send?phone=91');
INSERT INTO APOS_SMSAPI (MessageType, APIType, IsEnabled, SMSAPI) VALUES ('WhatsApp', 'SMS Appoint Modify Amount(Admin)', 1, 'https://web.whatsapp.com/send?phone=91');
INSERT INTO APOS_SMSAPI (MessageType, APIType, IsEnabled, SMSAPI) VALUES ('WhatsApp', 'SMS Appoint Cancel Amount(Admin)', 1, 'https://web.whatsapp.com/send?phone=91');
INSERT INTO APOS_SMSAPI (MessageType, APIType, IsEnabled, SMSAPI) VALUES ('WhatsApp', 'SMS Appoint Reference Point', 1, 'https://web.whatsapp.com/send?phone=91');
INSERT INTO APOS_SMSAPI (MessageType, APIType, IsEnabled, SMSAPI) VALUES ('WhatsApp', 'SMS Appoint Point', 1, 'https://web.whatsapp.com/send?phone=91');
GO

-- The message templates, per SMS type and firm.
CREATE TABLE APOS_SMSText (
    MessageType VARCHAR(20) NOT NULL,
    SMSType VARCHAR(100) NOT NULL,
    SMSStatus VARCHAR(20) NOT NULL,
    SMSFirm NVARCHAR(100) NOT NULL,
    SMSText VARCHAR(520)
);
INSERT INTO APOS_SMSText (MessageType, SMSType, SMSStatus, SMSFirm, SMSText) VALUES ('WhatsApp', 'SMS Bill Amount', 'Active', 'Zalda Via Salon',
    'Dear {CustomerName}, your bill {Bill/Job/AppointNo} comes to Rs. {Bill/Job/AppointAmount}. Thank you, {Firm}');
INSERT INTO APOS_SMSText (MessageType, SMSType, SMSStatus, SMSFirm, SMSText) VALUES ('WhatsApp', 'SMS Bill Amount(Admin)', 'Active', 'Zalda Via Salon',
    'Bill {Bill/Job/AppointNo} for {CustomerName}: Rs. {Bill/Job/AppointAmount}. {Firm}');
INSERT INTO APOS_SMSText (MessageType, SMSType, SMSStatus, SMSFirm, SMSText) VALUES ('WhatsApp', 'SMS Bill Modify Amount(Admin)', 'Active', 'Zalda Via Salon',
    'Bill {Bill/Job/AppointNo} for {CustomerName} modified from Rs. {Bill/Job/AppointOldAmount} to Rs. {Bill/Job/AppointNewAmount}. {Firm}');
INSERT INTO APOS_SMSText (MessageType, SMSType, SMSStatus, SMSFirm, SMSText) VALUES ('WhatsApp', 'SMS Bill Cancel Amount(Admin)', 'Active', 'Zalda Via Salon',
    'Bill {Bill/Job/AppointNo} for {CustomerName} cancelled: Rs. {Bill/Job/AppointCancelAmount}. {Firm}');
INSERT INTO APOS_SMSText (MessageType, SMSType, SMSStatus, SMSFirm, SMSText) VALUES ('WhatsApp', 'SMS Job Amount', 'Active', 'Zalda Via Salon',
    'Dear {CustomerName}, your job {Bill/Job/AppointNo} comes to Rs. {Bill/Job/AppointAmount}. Thank you, {Firm}');
INSERT INTO APOS_SMSText (MessageType, SMSType, SMSStatus, SMSFirm, SMSText) VALUES ('WhatsApp', 'SMS Job Amount(Admin)', 'Active', 'Zalda Via Salon',
    'Job {Bill/Job/AppointNo} for {CustomerName}: Rs. {Bill/Job/AppointAmount}. {Firm}');
INSERT INTO APOS_SMSText (MessageType, SMSType, SMSStatus, SMSFirm, SMSText) VALUES ('WhatsApp', 'SMS Job Modify Amount(Admin)', 'Active', 'Zalda Via Salon',
    'Job {Bill/Job/AppointNo} for {CustomerName} modified from Rs. {Bill/Job/AppointOldAmount} to Rs. {Bill/Job/AppointNewAmount}. {Firm}');
INSERT INTO APOS_SMSText (MessageType, SMSType, SMSStatus, SMSFirm, SMSText) VALUES ('WhatsApp', 'SMS Job Cancel Amount(Admin)', 'Active', 'Zalda Via Salon',
    'Job {Bill/Job/AppointNo} for {CustomerName} cancelled: Rs. {Bill/Job/AppointCancelAmount}. {Firm}');
INSERT INTO APOS_SMSText (MessageType, SMSType, SMSStatus, SMSFirm, SMSText) VALUES ('WhatsApp', 'SMS Appoint Amount', 'Active', 'Zalda Via Salon',
    'Dear {CustomerName}, your appointment {Bill/Job/AppointNo} comes to Rs. {Bill/Job/AppointAmount}. Thank you, {Firm}');
INSERT INTO APOS_SMSText (MessageType, SMSType, SMSStatus, SMSFirm, SMSText) VALUES ('WhatsApp', 'SMS Appoint Amount(Admin)', 'Active', 'Zalda Via Salon',
    'Appoint {Bill/Job/AppointNo} for {CustomerName}: Rs. {Bill/Job/AppointAmount}. {Firm}');
INSERT INTO APOS_SMSText (MessageType, SMSType, SMSStatus, SMSFirm, SMSText) VALUES ('WhatsApp', 'SMS Appoint Modify Amount(Admin)', 'Active', 'Zalda Via Salon',
    'Appoint {Bill/Job/AppointNo} for {CustomerName} modified from Rs. {Bill/Job/AppointOldAmount} to Rs. {Bill/Job/AppointNewAmount}. {Firm}');
INSERT INTO APOS_SMSText (MessageType, SMSType, SMSStatus, SMSFirm, SMSText) VALUES ('WhatsApp', 'SMS Appoint Cancel Amount(Admin)', 'Active', 'Zalda Via Salon',
    'Appoint {Bill/Job/AppointNo} for {CustomerName} cancelled: Rs. {Bill/Job/AppointCancelAmount}. {Firm}');
GO

-- The messages waiting to be sent: the point-of-sale system inserts rows with Status 'Pending';
-- the back end sends them and sets Status ('Sent' or 'Failed'), Result and SentOn.
CREATE TABLE APOS_WhatsAppQueue (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    SendType VARCHAR(30) NOT NULL,
    MobileNo VARCHAR(20),
    CustName NVARCHAR(100),
    RefNo VARCHAR(50),
    OldAmount VARCHAR(20),
    Amount VARCHAR(20),
    Detail NVARCHAR(100),
    SMSText NVARCHAR(2000),
    ImagePath NVARCHAR(260),
    PdfPath NVARCHAR(260),
    FileType VARCHAR(20),
    MessageType VARCHAR(20) NOT NULL DEFAULT 'WhatsApp',
    Firm NVARCHAR(100),
    Status VARCHAR(10) NOT NULL DEFAULT 'Pending',
    Result NVARCHAR(2000),
    SentOn DATETIME
);
GO

CREATE PROCEDURE CALLSMSAPI
    @MessageType VARCHAR(20),
    @APIType VARCHAR(100),
    @IsEnabled BIT,
    @SMSAPI VARCHAR(1050) OUTPUT
AS
SELECT @SMSAPI = SMSAPI FROM APOS_SMSAPI
WHERE MessageType = @MessageType AND APIType = @APIType AND IsEnabled = @IsEnabled
GO

CREATE PROCEDURE CALLSMSTEXT
    @MessageType VARCHAR(20),
    @SMSType VARCHAR(100),
    @SMSStatus VARCHAR(20),
    @SMSFirm NVARCHAR(100),
    @SMSText VARCHAR(520) OUTPUT
AS
SELECT @SMSText = SMSText FROM APOS_SMSText
WHERE MessageType = @MessageType AND SMSType = @SMSType AND SMSStatus = @SMSStatus AND SMSFirm = @SMSFirm
GO
