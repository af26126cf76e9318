-- The active parameters for this machine: the Interbanking web service stand-in on localhost
-- (stubs/InterbankingWeb, the credentials in its transactions.xml) and the SAP stand-in (stubs/SAP.Connector)
DELETE FROM params;
INSERT INTO params (estado, comunidad, comPassword, comUser, comCuil, proxyname, proxyuser, proxypass, link,
                    saphostname, sapclient, sapsystemnumber, sapuser, saplanguage, sappass)
VALUES ('A', 'EMPRESA01', 'clave123', 'tesoreria', '30712345678', '', '', '', 'http://localhost:8089/',
        'localhost', '100', '00', 'INTERFACE', 'ES', 'sap123');
