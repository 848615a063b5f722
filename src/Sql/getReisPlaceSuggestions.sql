-- Metros, submarkets, zips, addresses and parcel numbers whose text holds the input. The controller doubles the
-- input's quotes for SQL text; as a parameter the input needs them single again.
SELECT id, displaytext, placetype
FROM (
    SELECT id, name || ' Metro' AS displaytext, 'metro' AS placetype, 1 AS rank FROM msa
    UNION ALL
    SELECT s.id, s.name || ', ' || m.name, 'submarket', 2 FROM submarket s JOIN msa m ON m.id = s.msaid
    UNION ALL
    SELECT zip, zip, 'zip', 3 FROM zip
    UNION ALL
    SELECT id, concat_ws(', ', streetaddress, city, state || ' ' || zip), 'address', 4 FROM place WHERE streetaddress IS NOT NULL
    UNION ALL
    SELECT id, 'APN ' || parcelnumber, 'apn', 5 FROM place WHERE parcelnumber IS NOT NULL
) suggestion
WHERE displaytext ILIKE '%' || replace(@input, '''''', '''') || '%'
ORDER BY rank, displaytext
LIMIT 10
