CREATE TABLE Member
(
    MemberId INT IDENTITY(1,1) PRIMARY KEY,
    Name NVARCHAR(50),
    Surname NVARCHAR(50),
    Email NVARCHAR(100),
    Password NVARCHAR(100),
    LoginToken NVARCHAR(50),
    IsActive BIT DEFAULT 1
)
GO
CREATE TABLE CreditCard
(
    MemberId INT REFERENCES Member(MemberId),
    CardType NVARCHAR(20),
    CardNumber NVARCHAR(20),
    ExpirationMonth TINYINT,
    ExpirationYear SMALLINT,
    DateCreated DATETIME,
    ModifiedDate DATETIME,
    TotalAmount DECIMAL(18,2)
)
GO
CREATE TABLE Log
(
    LogId INT IDENTITY(1,1) PRIMARY KEY,
    LogType NVARCHAR(20),
    MemberId INT,
    Message NVARCHAR(4000),
    DateCreated DATETIME
)
GO
CREATE PROCEDURE GetUser @Email NVARCHAR(100), @Password NVARCHAR(100)
AS
SELECT MemberId, Name, Surname FROM Member
WHERE Email = @Email AND Password = @Password AND IsActive = 1
GO
CREATE PROCEDURE AuthenticateMember @Email NVARCHAR(100), @Password NVARCHAR(100)
AS
UPDATE Member SET LoginToken = NEWID()
WHERE Email = @Email AND Password = @Password AND IsActive = 1;
SELECT LoginToken, MemberId, Name, Surname FROM Member
WHERE Email = @Email AND Password = @Password AND IsActive = 1
GO
CREATE PROCEDURE AddMember @Name NVARCHAR(50), @Surname NVARCHAR(50), @Email NVARCHAR(100), @Password NVARCHAR(100)
AS
INSERT INTO Member (Name, Surname, Email, Password)
SELECT @Name, @Surname, @Email, @Password
WHERE NOT EXISTS (SELECT 1 FROM Member WHERE Email = @Email)
GO
CREATE PROCEDURE UpdateMember @MemberId INT, @Name NVARCHAR(50), @Surname NVARCHAR(50), @Email NVARCHAR(100), @Password NVARCHAR(100)
AS
UPDATE Member SET Name = @Name, Surname = @Surname, Email = @Email, Password = @Password
WHERE MemberId = @MemberId
GO
CREATE PROCEDURE InactiveMember @MemberId INT
AS
UPDATE Member SET IsActive = 0 WHERE MemberId = @MemberId
GO
CREATE PROCEDURE GetCreditCards @MemberId INT
AS
SELECT * FROM CreditCard WHERE MemberId = @MemberId
GO
CREATE PROCEDURE CreateCreditCard @MemberId INT, @CardType NVARCHAR(20), @CardNumber NVARCHAR(20), @ExpirationMonth TINYINT,
    @ExpirationYear SMALLINT, @DateCreated DATETIME, @ModifiedDate DATETIME, @TotalAmount DECIMAL(18,2)
AS
INSERT INTO CreditCard VALUES (@MemberId, @CardType, @CardNumber, @ExpirationMonth, @ExpirationYear, @DateCreated, @ModifiedDate, @TotalAmount)
GO
CREATE PROCEDURE UpdateTotalAmount @MemberId INT, @TotalAmount DECIMAL(18,2)
AS
UPDATE CreditCard SET TotalAmount = @TotalAmount, ModifiedDate = GETDATE() WHERE MemberId = @MemberId
GO
CREATE PROCEDURE UpdateMemberMoney @MemberId INT, @Bet DECIMAL(18,2), @Profit DECIMAL(18,2)
AS
UPDATE CreditCard SET TotalAmount = TotalAmount - @Bet + @Profit WHERE MemberId = @MemberId;
SELECT TotalAmount FROM CreditCard WHERE MemberId = @MemberId
GO
CREATE PROCEDURE AddLog @LogType NVARCHAR(20), @MemberId INT, @Message NVARCHAR(4000)
AS
INSERT INTO Log (LogType, MemberId, Message, DateCreated) VALUES (@LogType, @MemberId, @Message, GETDATE())
GO
