SELECT m.name AS msaName, sm.name AS submarketName, pm.*
FROM preflight_market_monitor pm
JOIN submarket sm ON sm.id = pm.submarketid
JOIN msa m ON m.id = sm.msaid
WHERE pm.submarketid IN (SELECT submarketid FROM place WHERE id = ANY(@Ids))
