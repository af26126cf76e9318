-- Interbanking's database (MariaDB): its parameters and its log
CREATE TABLE IF NOT EXISTS params (
    estado CHAR(1) NOT NULL,
    comunidad VARCHAR(50),
    comPassword VARCHAR(50),
    comUser VARCHAR(50),
    comCuil VARCHAR(20),
    proxyname VARCHAR(100),
    proxyuser VARCHAR(50),
    proxypass VARCHAR(50),
    link VARCHAR(255),
    saphostname VARCHAR(100),
    sapclient VARCHAR(3),
    sapsystemnumber VARCHAR(2),
    sapuser VARCHAR(50),
    saplanguage VARCHAR(2),
    sappass VARCHAR(50)
);

CREATE TABLE IF NOT EXISTS log (
    fecha DATETIME NOT NULL,
    log TEXT
);

-- SQL Server's getDate(), which WriteLog calls
CREATE OR REPLACE FUNCTION getDate() RETURNS DATETIME NOT DETERMINISTIC NO SQL RETURN NOW();
