-- Archive database: the tables and columns SQLiteService reads.
CREATE TABLE Groups (
    Id INTEGER PRIMARY KEY,
    Name TEXT NOT NULL
);

CREATE TABLE Persons (
    Id INTEGER PRIMARY KEY,
    Name TEXT
);

CREATE TABLE Messages (
    Id INTEGER PRIMARY KEY,
    GroupId INTEGER NOT NULL REFERENCES Groups(Id),
    Number INTEGER NOT NULL,
    TopicId INTEGER NOT NULL,
    Subject TEXT,
    Date DATETIME NOT NULL,
    PersonId INTEGER REFERENCES Persons(Id),
    Content BLOB
);

CREATE TABLE Attachments (
    Id INTEGER PRIMARY KEY,
    MessageId INTEGER NOT NULL REFERENCES Messages(Id),
    FileName TEXT NOT NULL
);
