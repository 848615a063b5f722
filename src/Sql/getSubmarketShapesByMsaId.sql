SELECT name, ST_AsText(ST_Multi(shape)) AS shape
FROM submarket
WHERE msaid = @msaId AND shape IS NOT NULL
ORDER BY name
