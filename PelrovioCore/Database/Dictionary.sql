-- Stand attribute dictionary read by Pelrovio.Core.Database.Decoder (SELECT *, by column position).
CREATE TABLE Fields (Name TEXT, Text TEXT, Units TEXT, Code INT, Short TEXT);
CREATE TABLE Lookup (Field INT, Code INT, Short TEXT, Text TEXT);
