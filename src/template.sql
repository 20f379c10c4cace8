-- Makes template.db, which DatabaseManager copies for a new user:
--   sqlite3 template.db < template.sql
CREATE TABLE Authorities(Id INTEGER PRIMARY KEY, Name TEXT NOT NULL);
CREATE TABLE ReferenceMeds(Name TEXT NOT NULL, AuthorityId INTEGER NOT NULL);
CREATE TABLE RefMedUpdates(Label TEXT NOT NULL, FileTime INTEGER NOT NULL);
CREATE TABLE Users(Id INTEGER PRIMARY KEY, Name TEXT, DateOfBirth REAL, NINumber TEXT, NHSNumber TEXT,
    Authority INTEGER, DefaultExportFolder TEXT, DefaultDownloadFolder TEXT);
CREATE TABLE UserMeds(Id INTEGER PRIMARY KEY, UserId INTEGER NOT NULL, StartDate INTEGER, EndDate INTEGER,
    Name TEXT NOT NULL, Notes TEXT);

INSERT INTO Authorities(Id, Name) VALUES (1, 'MHRA (United Kingdom)'), (2, 'EMA (European Union)'), (3, 'FDA (United States)');
INSERT INTO ReferenceMeds(Name, AuthorityId) VALUES
    ('Amoxicillin', 1), ('Atorvastatin', 1), ('Ibuprofen', 1), ('Omeprazole', 1), ('Paracetamol', 1),
    ('Amoxicillin', 2), ('Metformin', 2), ('Paracetamol', 2), ('Ramipril', 2),
    ('Acetaminophen', 3), ('Amoxicillin', 3), ('Lisinopril', 3), ('Simvastatin', 3);
INSERT INTO RefMedUpdates(Label, FileTime) VALUES ('Initial reference list', 1767225600);
INSERT INTO Users(Id, Authority) VALUES (1, 1);
