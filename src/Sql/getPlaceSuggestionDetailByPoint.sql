-- The smallest submarket or metro that contains the point, with its outline.
SELECT id, displaytext, placetype,
       ST_YMax(shape) AS north, ST_XMax(shape) AS east, ST_YMin(shape) AS south, ST_XMin(shape) AS west,
       ST_AsText(ST_Multi(shape)) AS shape
FROM (
    SELECT id, name || ' Metro' AS displaytext, 'metro' AS placetype, shape FROM msa
    UNION ALL
    SELECT s.id, s.name || ', ' || m.name, 'submarket', s.shape FROM submarket s JOIN msa m ON m.id = s.msaid
) area
WHERE ST_Contains(shape, ST_SetSRID(ST_MakePoint(@longitude, @latitude), 4326))
ORDER BY ST_Area(shape)
LIMIT 1
