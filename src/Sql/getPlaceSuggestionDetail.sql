-- A metro, submarket or zip: its outline and the rectangle around it.
SELECT id, placetype, NULL AS sectorId,
       ST_YMax(shape) AS north, ST_XMax(shape) AS east, ST_YMin(shape) AS south, ST_XMin(shape) AS west,
       ST_AsText(ST_Multi(shape)) AS shape
FROM (
    SELECT id, 'metro' AS placetype, shape FROM msa
    UNION ALL
    SELECT id, 'submarket', shape FROM submarket
    UNION ALL
    SELECT zip, 'zip', shape FROM zip
) area
WHERE id = @id AND shape IS NOT NULL
