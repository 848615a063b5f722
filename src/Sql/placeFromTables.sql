place p
JOIN sector s ON s.id = p.sectorid
LEFT JOIN msa m ON m.id = p.msaid
LEFT JOIN submarket sm ON sm.id = p.submarketid
LEFT JOIN county c ON c.fips = p.countyfips
