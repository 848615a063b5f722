SELECT id, sectordesc AS SECTORDESC
FROM sector
ORDER BY sortorder, sectordesc
