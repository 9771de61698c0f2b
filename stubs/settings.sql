-- Stand-in for the settings database that the headset runtime keeps: the plainest schema that
-- holds a boundary, one row a point, id for order, and a sample boundary around a play area.
CREATE TABLE nodes (id INTEGER PRIMARY KEY, x REAL NOT NULL, z REAL NOT NULL);
CREATE TABLE play_area (id INTEGER PRIMARY KEY, x REAL NOT NULL, z REAL NOT NULL);
INSERT INTO nodes VALUES (0, -2, -2), (1, 0, -2.5), (2, 2, -2), (3, 2.5, 0), (4, 2, 2), (5, -2, 2), (6, -2.5, 0);
INSERT INTO play_area VALUES (0, -1.5, -1), (1, 1.5, -1), (2, -1.5, 1), (3, 1.5, 1);
