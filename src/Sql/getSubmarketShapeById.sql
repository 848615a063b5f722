SELECT ST_AsText(ST_Multi(shape)) AS shape
FROM submarket
WHERE id = @submarketId AND shape IS NOT NULL
